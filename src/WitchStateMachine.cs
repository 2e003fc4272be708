/*
 * Runs the witch's states by forwarding every Unity frame, trigger and collision callback to the
 * current WitchBaseState, with LateUpdate also calling its Reason. GoToState clears any queued
 * sequence, while GoToStateInternal keeps it; both exit the old state, move the completion handler
 * to the new one, then init and enter it. StartSequenceCollection applies the current state's
 * interrupt level, ProcessStateCollection moves a collection's states into StateSequence, and
 * GoToNextStateInSequecne steps through them, falling back to the default state when the queue is
 * empty. Start must run before any transition, since it creates the queues and the first state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class WitchStateMachine : MonoBehaviour {
    #region Fields

    /// <summary>
    /// Raised through OnStateCompleteEvent with the state that finished.
    /// </summary>
    public delegate void StateCompleteHandler(WitchBaseState state);

    /// <summary>
    /// Raised by OnAnimationComplete.
    /// </summary>
    public delegate void AnimationCompleteHandler();

    /// <summary>
    /// Set from the entered state's name by AddState's first add, GoToState and GoToStateInternal;
    /// PushState and PopState leave it unchanged.
    /// </summary>
    private WitchStateEnum _currentStateName;
    private List<WitchBaseState> _states;
    private WitchBaseState _defaultState;

    /// <summary>
    /// States waiting to run, each carrying the data object that ProcessStateCollection assigned to
    /// it.
    /// </summary>
    private Queue<WitchBaseState> _stateSequence;
    /// <summary>
    /// Collections not yet unpacked; ProcessStateCollection dequeues one per call.
    /// </summary>
    private Queue<WitchStateCollection> _stateSequenceCollection;
    private WitchBaseState _previousState;

    /// <summary>
    /// Set by PushState and cleared by PopState, separately from _previousState, so a push leaves
    /// GoToPreviousState's target alone.
    /// </summary>
    private WitchBaseState _previousStateForPop;
    public bool _statePushed;

    [SerializeField] private WitchBaseState _currentState;
    private WitchBaseState _nextState;
    private WitchBaseState _nextStateInSequence;

    /// <summary>
    /// Set while states are being taken from StateSequence; ProcessStateCollection starts stepping
    /// only when it is false, so an appended collection joins the running sequence.
    /// </summary>
    public bool isSequenceRunning;

    [NonSerialized]
    public Princess _pet;

    [NonSerialized]
    public Witch _witch;
    /// <summary>
    /// Created in InitStates from the witch's animator.
    /// </summary>
    public WitchAction action;

    #endregion

    #region Properties & Getters

    public WitchStateEnum currentStateName {
        get { return this._currentStateName; }
        set { this._currentStateName = value; }
    }

    public List<WitchBaseState> states {
        get { return this._states; }
        set { this._states = value; }
    }

    public WitchBaseState defaultState {
        get { return this._defaultState; }
    }

    public Queue<WitchBaseState> StateSequence {
        get { return this._stateSequence; }
        set { this._stateSequence = value; }
    }

    public Queue<WitchStateCollection> stateCollection {
        get { return this._stateSequenceCollection; }
    }

    public WitchBaseState previousState {
        get { return this._previousState; }
    }

    public WitchBaseState currentState {
        get { return this._currentState; }
    }

    public WitchBaseState NextState {
        get { return this._nextState; }
    }

    public WitchBaseState nextStateInSequence {
        get { return this._nextStateInSequence; }
    }

    #endregion

    #region Unity Methods

    private void Awake() {
        // Witch must sit on the same GameObject, because InitStates reads its animator during
        // Start.
        _witch = GetComponent<Witch>();
    }
	
    // Use this for initialization
    void Start () {
        // Both queues must exist before InitStates, because its GoToState clears them.
        _states = new List<WitchBaseState>();

        _stateSequenceCollection = new Queue<WitchStateCollection>();
        StateSequence = new Queue<WitchBaseState>();
        InitStates();

    }
	
    // Update is called once per frame
    void Update () {
        // This reads _currentState, which InitStates sets during Start, and Unity runs Start
        // before the first Update.
        _currentState.OnUpdate();
        OnUpdate();
    }

    public void OnUpdate() {

    }
	
    public void FixedUpdate () {
        _currentState.OnFixedUpdate();
        OnFixedUpdate();
    }

    public void OnFixedUpdate() {
		
    }
	
    public void LateUpdate () {
        _currentState.OnLateUpdate();
        // Reason runs after OnLateUpdate every frame.
        _currentState.Reason();
	}

    public void OnTriggerEnter(Collider other) {
        _currentState.DoOnTriggerEnter(other);
        DoOnTriggerEnter(other);
    }
	        
    public void DoOnTriggerEnter(Collider other) {
		
    }
	    
    //OnTriggerStay is called once per frame for every Collider other
    //that is touching the trigger, if the trigger is active
    public void OnTriggerStay(Collider other) {
        _currentState.DoOnTriggerStay(other);
        DoOnTriggerStay(other);
    }
	    
    //OnTriggerStay is called once per frame for every Collider other
    //that is touching the trigger, if the trigger is active
    public void DoOnTriggerStay(Collider other) {
		
    }
	    
    //OnTriggerExit is called when the collider other has stopped touching the trigger.
    public void OnTriggerExit(Collider other) {
        _currentState.DoOnTriggerExit(other);
        DoOnTriggerExit(other);
    }
	    
    //OnTriggerExit is called when the collider other has stopped touching the trigger.
    public void DoOnTriggerExit(Collider other) {
		
    }
    //OnCollisionEnter is called when this collider/rigidbody has begun
    //touching another rigidbody/collider.
    public void OnCollisionEnter(Collision other)
    {
        _currentState.DoOnCollisionEnter(other);
        DoOnCollisionEnter(other);
    }
	        
    public void DoOnCollisionEnter(Collision other)
    {
		
    }
	    
    //OnCollisionStay is called once per frame for every collider/rigidbody
    //that is touching rigidbody/collider.
    public void OnCollisionStay(Collision other)
    {
        _currentState.DoOnCollisionStay(other);
        DoOnCollisionStay(other);
    }
	    
    //OnCollisionStay is called once per frame for every collider/rigidbody
    //that is touching rigidbody/collider.
    public void DoOnCollisionStay(Collision other)
    {
		
    }
	    
    //OnCollisionExit is called when this collider/rigidbody has
    //stopped touching another rigidbody/collider.
    public void OnCollisionExit(Collision other) 
    {
        _currentState.DoOnCollisionExit(other);
        DoOnCollisionEnter(other);
    }
	    
    //OnCollisionExit is called when this collider/rigidbody has
    //stopped touching another rigidbody/collider.
    public void DoOnCollisionExit(Collision other)
    {
        
    }

    #endregion

    #region State Methods

    public event StateCompleteHandler OnStateCompleteEvent;
    public event AnimationCompleteHandler OnAnimationCompleteEvent;

    private void InitStates() {
        // The empty state becomes current before GoToState so that there is an old state to exit;
        // the same instance is then exited and re-entered as the default.
        action = new WitchAction(_witch.animator);

        WitchBaseState tempEmptyState = new WitchEmptyState() as WitchBaseState;

        _currentState = tempEmptyState;

        SetDefaultState(tempEmptyState);

        GoToState(_defaultState, null);
    }

    public void AddState(WitchBaseState inState) {
        if (inState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
        } else {
            // The first state added becomes both current and default and is entered at once; later
            // states are only registered, and the current state is recorded as previous.
            if (_states.Count == 0) {
                _currentState = inState;
                _defaultState = inState;

                _currentState.ownerStateMachine = this;
                inState.OnStateCompleted += OnStateComplete;
                _currentStateName = inState.stateName;
                _currentState.InitState();
                _currentState.OnEnter();
                _states.Add(inState);
            } else {
                _previousState = _currentState;
                inState.ownerStateMachine = this;
                _states.Add(inState);
            }
        }
    }

    public void AddState(WitchBaseState inState, WitchStateEnum stateName) {
        // The name is applied before the state is registered; later adds reject an instance
        // already in the list, and the first add enters without calling InitState.
        inState.stateName = stateName;
        if (inState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
        }

        if (_states.Count == 0) {
            _states.Add(inState);

            _currentState = inState;
            _defaultState = inState;

            _currentState.ownerStateMachine = this;
            inState.OnStateCompleted += OnStateComplete;

            _currentState.OnEnter();
        } else {
            foreach (WitchBaseState state in _states) {
                if (state == inState) {
                    Debug.LogError(string.Format("{0}: {1} {2}", "Unable to Add State", inState.ToString(),
                        "because state has already been added."));
                    return;
                }
            }

            _previousState = _currentState;

            inState.ownerStateMachine = this;

            _states.Add(inState);
        }
    }

    public void SetDefaultState(WitchBaseState inState) {
        if (inState == null) {
            Debug.LogError("FSM Error: Null reference is not allowed");
            return;
        }
        inState.ownerStateMachine = this;
        _defaultState = inState;
    }

    public void DeleteState(WitchBaseState inState) {
        if (inState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
            return;
        }
        // The loop returns right after Remove, so the foreach never continues over the changed
        // list; a state not in the list is only logged.
        foreach (WitchBaseState state in _states) {
            if (state == inState) {
                _states.Remove(state);
                return;
            }
        }
        Debug.LogError(string.Format("{0}: {1} {2}", "Unable to Delete State", inState.ToString(),
            "because state is not in List."));
    }

    public void StartSequenceCollection(WitchStateCollection collection, object userData) {
        // The current state's interrupt level decides the outcome: JustDoIt drops everything
        // queued and runs the new collection now, Append queues it behind the running sequence,
        // and Ignored discards its states and only reports their item types to the UI.
        if (_currentState.interrupt == InterruptLevelEnum.JustDoIt) {
            isSequenceRunning = false;
            _stateSequenceCollection.Clear();
            StateSequence.Clear();

            _stateSequenceCollection.Enqueue(collection);

            ProcessStateCollection(userData);
        } else if (_currentState.interrupt == InterruptLevelEnum.Append) {
            _stateSequenceCollection.Enqueue(collection);

            ProcessStateCollection(userData);
        } else if (_currentState.interrupt == InterruptLevelEnum.Ignored) {
            // The count is read once because Dequeue shrinks the queue inside the loop.
            for (int i = 0, count = collection.stateSequence.Count; i < count; i++) {
                var tempState = collection.stateSequence.Dequeue();
                if (tempState.itemType != ItemTypeEnum.None) {
                    NotifyUtil.SendNotifyToUI(UIMessageEnum.OnItemUsed, tempState.itemType);
                }
            }
            return;
        } 
    }

    public void ProcessStateCollection(object userData) {
        // A collection must be queued; both callers enqueue one just before this call.
        WitchStateCollection stateCollection = _stateSequenceCollection.Dequeue();
        for (int i = 0, count = stateCollection.stateSequence.Count; i < count; i++) {
            WitchBaseState state = stateCollection.stateSequence.Dequeue();
            //Assign Data Object to each State
            state.SetDataObject(userData);
            StateSequence.Enqueue(state);
        }
            
        // When a sequence is already running, the new states wait their turn.
        if (!isSequenceRunning) {
            GoToNextStateInSequecne();
        }
    }
        
    /// <summary>
    /// Each call dequeues the next state and enters it with the data stored on it; with nothing
    /// left it ends the sequence and returns to the default state.
    /// </summary>
    public void GoToNextStateInSequecne() {
        isSequenceRunning = true;
        if (StateSequence.Count > 0) {
                
            WitchBaseState nextState = StateSequence.Dequeue();
            object data = nextState.GetDataObject();
                
            if (StateSequence.Count > 0) {
                //Peak Next State from queue, this is not removed actually
                _nextStateInSequence = StateSequence.Peek();
            } else {
                _nextStateInSequence = null;
            }
                
            GoToStateInternal(nextState, data);
            
        } else {
            isSequenceRunning = false;
            GoToDefaultState();
                
        }
    }

    public void GoToDefaultState() {
        isSequenceRunning = false;
        // Nothing happens when there is no default or it is already current, so the default state
        // is not re-entered.
        if (_defaultState != null && _currentState != _defaultState) {
            GoToStateInternal(_defaultState, null);
        }
    }

    private void OnStateComplete(System.Object userData) {

        // The `as` cast gives null to listeners for a payload that is not a WitchBaseState.
        WitchBaseState tempState = userData as WitchBaseState;

        if (OnStateCompleteEvent != null) {
            OnStateCompleteEvent(tempState);
        }
            
    }

    public void OnAnimationComplete() {
        Debug.Log("Animation Completed!");
        if (OnAnimationCompleteEvent != null) {
            OnAnimationCompleteEvent();
        }
    }

    /// <summary>
    /// Go to the state internal.
    /// The Difference between GoToStateInternal(WitchBaseState inState, object userData) 
    /// and GoToState(WitchBaseState inState, object userData) is 
    /// the first Method only be called from Monobehavior's Class actually should be the Feature of the State-Machine
    /// and the last one is a interface for allocating the State Machine
    /// </summary>
    public void GoToStateInternal(WitchBaseState inState, object userData) {
        // Unlike GoToState, this keeps both queues and ignores the interrupt level, which is why
        // stepping through a sequence uses it.
        if (inState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
        } else {
            _nextState = inState;

            _previousState = _currentState;
            _previousState.OnExit();
            // The old state exits and signals completion before its handler is detached, so
            // OnStateCompleteEvent still hears about it.
            _previousState.OnStateComplete();
            _previousState.OnStateCompleted -= OnStateComplete;

            //Set currentState
            _currentState = _nextState;
            // The handler moves with each transition, so OnStateComplete follows the state that
            // was entered.
            _currentState.OnStateCompleted += OnStateComplete;
            _currentState.ownerStateMachine = this;
            _currentState.InitState();
            _currentState.OnEnter(userData);
            _currentStateName = inState.stateName;

            _nextState = null;
        }
    }

    public void GoToState(WitchBaseState inState, object userData) {
        if (inState == null) {
            Debug.LogError(string.Format("{0}: {1} {2}", "Unable to GoToState(", "null",
                ") because state is not in List."));
        } else {
            // The transition is refused only while a sequence runs under an Ignored state;
            // otherwise both queues are cleared, which cancels any sequence.
            if (isSequenceRunning && _currentState.interrupt == InterruptLevelEnum.Ignored) {
                Debug.LogWarning("Current State is not interruptable!");
                return;
            }
            _stateSequenceCollection.Clear();
            StateSequence.Clear();
            _nextState = inState;

            _previousState = _currentState;

            _previousState.OnExit();
            _previousState.OnStateComplete();
            _previousState.OnStateCompleted -= OnStateComplete;
            //Set currentState
            _currentState = _nextState;
            _currentState.OnStateCompleted += OnStateComplete;
            _currentState.ownerStateMachine = this;
            _currentState.InitState();
            _currentState.OnEnter(userData);

            _currentStateName = inState.stateName;

            _nextState = null;
        }
    }
    
    public void StopCurrentState() {
        GoToDefaultState();
        // GoToDefaultState clears isSequenceRunning first, and then any leftover queued states are
        // dropped.
        StateSequence.Clear();
    }

    public void GoToPreviousState() {
        if (_previousState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed. _previousState returned Null.");
        } else {
            // The current state gets OnExit once, inside GoToState.
            object data = _previousState.GetDataObject();
            // Under the Ignored rule during a sequence, GoToState refuses and the current state
            // stays.
            GoToState(_previousState, data);

            // GoToState has already swapped current and previous.
        }
    }

    public void PushState(WitchBaseState inState) {
        // Only a state registered through AddState can be pushed; the current one is kept for
        // PopState without exiting, and InitState, the completion handlers and _currentStateName
        // are skipped.
        if (inState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
        } else {
            foreach (WitchBaseState state in _states) {
                if (state == inState) {
                    _previousStateForPop = _currentState;

                    _currentState = state;
                    _currentState.OnEnter();

                    _statePushed = true;
                    return;
                }
            }
            Debug.LogError(string.Format("{0}: {1} {2}", "Unable to PushState(", inState.ToString(),
                ") because state is not in List."));
        }
    }

    public void PushState(WitchBaseState inState, object userData) {
        // Follows the same steps as the one-argument overload.
        if (inState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
        } else {
            foreach (WitchBaseState state in _states) {
                if (state == inState) {
                    _previousStateForPop = _currentState;

                    _currentState = state;
                    _currentState.OnEnter();

                    _statePushed = true;
                    return;
                }
            }
            Debug.LogError(string.Format("{0}: {1} {2}", "Unable to PushState(", inState.ToString(),
                ") because state is not in List."));
        }
    }

    public void PopState() {
        // The pushed state gets OnExit, but the restored state is not re-entered; if the saved
        // state was deleted in the meantime, only an error is logged.
        if (_previousStateForPop == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed. _previousStateForPop returned Null.");
        } else {
            foreach (WitchBaseState state in _states) {
                if (state == _previousStateForPop) {

                    _currentState.OnExit();
                    _currentState = _previousStateForPop;
                    _statePushed = false;
                    _previousStateForPop = null;

                    return;
                }
            }
            Debug.LogError(string.Format("{0}: {1} {2}", "Unable to GoToPrevious", _previousStateForPop.ToString(),
                " because state is not in List anymore."));
        }
    }
    #endregion

}
