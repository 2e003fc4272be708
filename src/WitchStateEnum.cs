/// <summary>
/// Names of the witch's states; EmptyState (0) is the idle default.
/// </summary>
public enum WitchStateEnum
{
    EmptyState,
    AnnoyedState,
    NoWayState,
    PerfState,
    HitByAttack1,
    HitByAttack2,
    HitByMagic1,
    HitByMagic2,
    Magic1State,
    Magic2State,
    VictoryState,
    LoseState
}
