/*
 * Shared base for the witch's behaviors. The constructor copies the owning state's cached
 * references, including its name, so subclasses can use them directly. Each subclass implements
 * Behavior to play its animation and advance the state machine.
 */
using UnityEngine;

public abstract class WitchBehavior
{
    /// <summary>
    /// Behavior sets this to the animation it plays, and the polling code compares the animator's
    /// current state with it.
    /// </summary>
    public int hash;
    public WitchStateEnum stateName;
    public Princess princess;
    public Witch witch;
    public Animator _animator;
    public WitchAction _action;
    public WitchStateMachine ownerStateMachine;
    public WitchBaseState witchBaseState;

    public abstract void Behavior();

    public WitchBehavior(WitchBaseState _witchBaseState)
    {
        witchBaseState = _witchBaseState;
        princess = witchBaseState.pet;
        witch = witchBaseState.evilness;
        _animator = witchBaseState._animator;
        _action = witchBaseState._action;
        ownerStateMachine = witchBaseState.ownerStateMachine;
        stateName = witchBaseState.stateName;
    }


}
