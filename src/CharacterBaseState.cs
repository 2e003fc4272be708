using System;

/// <summary>
/// Base of the character states: the state's name and the events raised when it starts and exits.
/// </summary>
public class CharacterBaseState
{
    public CharacterStateEnum stateName;

    public event Action OnStarted;
    public event Action OnExited;
}
