/*
 * Base class for the witch's states. It holds the state's name, item type, interrupt level, timing
 * fields and an optional data object. After InitState it also caches the pet, witch, animator and
 * WitchAction from its owning state machine, and WitchBehavior's constructor copies these. The
 * lifecycle and physics hooks do nothing here and are for subclasses to override. OnStateComplete
 * resets the state, then raises OnStateCompleted with the state itself as the argument.
 */
using UnityEngine;

using System;


[Serializable]
public class WitchBaseState
{
    public delegate void EvilnessStateEventHandler(object userData);
    public event EvilnessStateEventHandler OnStateCompleted;


    public WitchStateEnum stateName;
    public WitchStateMachine ownerStateMachine;
    public ItemTypeEnum itemType;

    public InterruptLevelEnum interrupt;

    public WitchBehavior witchBehavior;

    protected StateDataObject _stateData;

    public Animator _animator;
    public Witch evilness;
    public Princess pet;
    public WitchAction _action;
    object _dataObject;
    /// <summary>
    /// The event is raised only when something is subscribed.
    /// </summary>
    protected void StateComplete(object data)
    {
        if (this.OnStateCompleted != null)
        {
            this.OnStateCompleted(data);
        }
    }
    /// <summary>
    /// ownerStateMachine must already be set, with its _witch and action ready. A behavior
    /// constructed before this call copies null references.
    /// </summary>
    public void InitState()
    {
        pet = ownerStateMachine._pet;
        evilness = ownerStateMachine._witch;

        _animator = evilness.animator;
        _action = ownerStateMachine.action;
    }

    /// <summary>
    /// A null argument is ignored, so only ResetState can clear a stored object.
    /// </summary>
    public void SetDataObject(object obj)
    {
        if (obj != null)
        {
            this._dataObject = obj;
        }
    }

    public object GetDataObject()
    {
        if (this._dataObject != null)
        {
            return this._dataObject;
        }
        return null;
    }

    /// <summary>
    /// Restores the default Interrupt level, undoing settings such as the Ignored level Lose uses,
    /// and drops the data object.
    /// </summary>
    public void ResetState()
    {
        interrupt = InterruptLevelEnum.Interrupt;
        _dataObject = null;
    }

    public void OnStateComplete()
    {
        ResetState();
        this.StateComplete(this);
    }

    public virtual void OnEnter()
    {

    }

    public virtual void OnEnter(object data)
    {
        
    }

    public virtual void Reason()
    {

    }

    /// <summary>
    /// WitchBeHitBehavior waits time seconds before reacting. The behaviors set finished once their
    /// animation has played through.
    /// </summary>
    public float time;
    public bool finished;
    public virtual void OnUpdate()
    {

    }

    public virtual void OnFixedUpdate()
    {

    }

    public virtual void OnLateUpdate()
    {

    }

    public virtual void DoOnTriggerEnter(Collider other)
    {

    }

    public virtual void DoOnTriggerStay(Collider other)
    {

    }

    public virtual void DoOnTriggerExit(Collider other)
    {

    }

    public virtual void DoOnCollisionEnter(Collision other)
    {

    }

    public virtual void DoOnCollisionStay(Collision other)
    {

    }

    public virtual void DoOnCollisionExit(Collision other)
    {

    }

    public virtual void OnExit()
    {

    }
}
