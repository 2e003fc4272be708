/// <summary>
/// What a state machine does with a new state sequence while the current state runs: Interrupt
/// drops all queued work and starts the new one (PrincessStateMachine calls it Replace,
/// WitchStateMachine JustDoIt, so those are the same value), Append queues it behind, Ignored
/// discards it.
/// </summary>
public enum InterruptLevelEnum
{
    Interrupt,
    Append,
    Ignored,
    Replace = Interrupt,
    JustDoIt = Interrupt
}
