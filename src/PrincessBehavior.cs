/*
 * Abstract base for princess state behaviors. The constructor copies the state's princess, witch,
 * animator, action wrapper, owner machine and state name into protected fields, and subclasses
 * implement Behavior with them. Because the copy is made at construction, InitState must already
 * have run, and later changes to those state fields are not seen.
 */
using UnityEngine;

public abstract class PrincessBehavior 
{
    protected       int                       hash;
    protected       StateEnum                 stateName;
    protected       Princess                  princess;
    protected       Witch                     witch;
    protected       Animator                  _animator;
    protected       PrincessAction                 _action;
    protected       PrincessStateMachine           ownerStateMachine;
    protected       PrincessBaseState           princessBaseState;
    protected       EffectLibrary             effect;


    public abstract void Behavior();

    protected PrincessBehavior(PrincessBaseState _princessBaseState)
    {
        princessBaseState = _princessBaseState;
        princess = _princessBaseState.princess;
        witch = _princessBaseState.witch;
        _animator = _princessBaseState._animator;
        _action  = _princessBaseState._action;
        ownerStateMachine = _princessBaseState.ownerStateMachine;
        stateName = _princessBaseState.stateName;
        effect = EffectLibrary.GetInstance();
    }
}
