/*
 * Base for the princess's states. The owning state machine supplies the princess, witch, animator
 * and action wrapper through InitState, and subclasses override the empty hooks. OnStateComplete
 * resets the state and raises OnStateCompleted with the state itself as data.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class PrincessBaseState 
{
    public            StateEnum        stateName;
    public            PrincessStateMachine  ownerStateMachine;
    public            InterruptLevelEnum    interrupt;
    public            ItemTypeEnum     itemType;
    protected         StateDataObject       _stateData;

    public            Animator         _animator;
    public            Witch            witch;
    public            Princess         princess;
    public            PrincessAction        _action;
    /// <summary>
    /// Set false when a hit behavior starts and true once its clip ends or the state is left;
    /// WaitEvilness polls it.
    /// </summary>
    public            bool             finished;

    private           object           _dataObject;


    // The delegate
    public delegate void PetStateEventHandler(object userData);
    // Our event
    public    event PetStateEventHandler OnStateCompleted;


    protected         PrincessBehavior princessBehavior;
    public            float            time;


    protected void StateComplete(object data)
    {
        if (OnStateCompleted != null)
        {
            OnStateCompleted(data);
        }
    }
    
    /// <summary>
    /// Must be called before a PrincessBehavior is built for this state, because that constructor
    /// copies these fields. witch stays null outside battle levels.
    /// </summary>
    public void InitState()
    {
        princess = ownerStateMachine._princess;
        
        if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
        {
            witch = ownerStateMachine._witch;
        }
        _animator = princess.animator;
        _action = ownerStateMachine.action;
    }

    /// <summary>
    /// Null is ignored, so the stored object can only be cleared by ResetState.
    /// </summary>
    public void SetDataObject(object obj)
    {
        if (obj != null)
        {
            _dataObject = obj;
        }
    }

    public object GetDataObject()
    {
        if (_dataObject != null)
        {
            return _dataObject;
        }

        return null;
    }
    
    public void ResetState()
    {
        interrupt = InterruptLevelEnum.Interrupt;
        _dataObject = null;
    }

    /// <summary>
    /// Resets first, so listeners see interrupt back at Interrupt and no stored data object.
    /// </summary>
    public void OnStateComplete()
    {
        ResetState();
        StateComplete(this);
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
