/*
 * Drives one tile's states as a Unity component. Each frame it forwards Update, FixedUpdate,
 * LateUpdate and then Reason to the current state, along with the physics trigger and collision
 * callbacks. A transition runs OnExit and OnStateComplete on the old state, then InitState and
 * OnEnter on the new one. Sequences arrive as collections, are flattened into one queue of states
 * carrying their user data, and advance through GoToNextStateInSequecne. A single state can also
 * be pushed over the current one and popped back, and state completions are relayed to listeners
 * through OnStateCompleteEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileStateMachine : MonoBehaviour {

    public delegate void StateCompleteHandler(TileBaseState state);
    public event StateCompleteHandler OnStateCompleteEvent;

    public delegate void AnimationCompleteHandler();
    public event AnimationCompleteHandler OnAnimationCompleteEvent;

    /// <summary>
    /// Registered states; PushState, PopState and SetDefaultState accept only states found here.
    /// </summary>
    private List<TileBaseState> _states;
    private TileBaseState _defaultState;
    /// <summary>
    /// States flattened from collections, run in order by GoToNextStateInSequecne.
    /// </summary>
    private Queue<TileBaseState> _stateSequence;
    private Queue<PetStateCollection> _stateSequenceCollection;

    private TileBaseState _previousState;
    /// <summary>
    /// A single slot, so a second push before a pop overwrites the saved state.
    /// </summary>
    private TileBaseState _previousStateForPop;
    public bool _statePushed = false;

    [SerializeField]
    private TileBaseState _currentState;
    private TileBaseState _nextState;
    private TileBaseState _nextStateInSequence;
    private Tile _tile;
    public TileEmptyState _emptyState;
    public bool isSequenceRunning = false;

    public List<TileBaseState> states {
        get { return _states; }
        set { _states = value; }
    }

    public TileBaseState defaultState {
        get { return _defaultState; }
    }

    public Queue<PetStateCollection> stateCollection {
        get { return _stateSequenceCollection; }
    }

    public TileBaseState previousState {
        get { return _previousState; }
    }

    public TileBaseState currentState {
        get { return _currentState; }
    }

    public TileBaseState NextState {
        get { return _nextState; }
    }

    public TileBaseState nextStateInSequence {
        get { return _nextStateInSequence; }
    }

    public Tile tile {
        get { return _tile; }
    }

    /// <summary>
    /// The collections are built here in Awake, before Start adds the empty state and before the
    /// first Update reads _currentState.
    /// </summary>
    private void Awake() {
        _states = new List<TileBaseState>();
        _stateSequenceCollection = new Queue<PetStateCollection>();
        _stateSequence = new Queue<TileBaseState>();
        _tile = GetComponent<Tile>();
    }

    private void Start() {
        // The first state added becomes current, so _emptyState is the starting state.
        AddState(_emptyState);
    }

    public void Update() {
        _currentState.OnUpdate();
        OnUpdate();
    }
    public void OnUpdate() {
    }

    public void FixedUpdate() {
        _currentState.OnFixedUpdate();
        OnFixedUpdate();
    }

    public void OnFixedUpdate() {
    }

    public void LateUpdate() {
        // OnLateUpdate runs before Reason, so a state finishes its late-frame work before it
        // reasons.
        _currentState.OnLateUpdate();
        _currentState.Reason();
    }

    #region unity interface

    public void OnTriggerEnter(Collider other) {
        _currentState.DoOnTriggerEnter(other);
        DoOnTriggerEnter(other);
    }
    public void DoOnTriggerEnter(Collider other) {
    }

    public void OnTriggerStay(Collider other) {
        _currentState.DoOnTriggerStay(other);
        DoOnTriggerStay(other);
    }
    public void DoOnTriggerStay(Collider other) {
    }
    public void OnTriggerExit(Collider other) {
        _currentState.DoOnTriggerExit(other);
        DoOnTriggerExit(other);
    }
    public void DoOnTriggerExit(Collider other) {
    }

    public void OnCollisionEnter(Collision other) {
        _currentState.DoOnCollisionEnter(other);
        DoOnCollisionEnter(other);
    }
    public void DoOnCollisionEnter(Collision other) {
    }
    public void OnCollisionStay(Collision other) {
        _currentState.DoOnCollisionStay(other);
        DoOnCollisionStay(other);
    }
    public void DoOnCollisionStay(Collision other) {
    }
    public void OnCollisionExit(Collision other) {
        _currentState.DoOnCollisionExit(other);
        DoOnCollisionEnter(other);
    }
    public void DoOnCollisionExit(Collision other) {
    }

    #endregion

    public void AddState(TileBaseState inState) {
        if (inState == null) {
            Debug.LogError("Empty state not allowed!");
            return;
        }
        // Duplicates are found by reference and rejected with a warning.
        if(_states.Count > 0) {
            foreach (var state in _states) {
                if(state == inState) {
                    Debug.LogWarning(string.Format("{0} is alreay exist!", inState.ToString()));
                    return;
                }
            }
            inState.OnStateCompleted += OnStateComplete;
            inState.ownerStateMachine = this;
            inState.tile = _tile;
            _states.Add(inState);
        } else {
            // Only the very first state added is also made current.
            inState.OnStateCompleted += OnStateComplete;
            inState.ownerStateMachine = this;
            inState.tile = _tile;
            _states.Add(inState);
            _currentState = inState;
        }
    }

    public void SetDefaultState(TileBaseState inState) {
        if (inState == null) {
            Debug.LogError("Can't set empty state to default.");
            return;
        }
        foreach (var state in _states) {
            if(state == inState) {
                _defaultState = state;
                return;
            }
        }
        Debug.LogError(string.Format("{0} doesn't exist in state list.", inState.ToString()));
    }

    public void DeleteState(TileBaseState inState) {
        if(inState == null) {
            Debug.LogError("Can't delete empty state.");
            return;
        }
        foreach (var state in _states) {
            if(state == inState) {
                // Returns right after Remove, so the foreach never resumes over the changed list.
                _states.Remove(state);
                return;
            }
        }
        Debug.LogError(string.Format("{0} doesn't exist!", inState.ToString()));
    }

    public void StartSequenceCollection(PetStateCollection collection, object userData) {
        // The current state's interrupt level picks the outcome: Interrupt drops all pending
        // states and starts the new collection at once, Append queues it after them, and Ignored
        // rejects it.
        switch (_currentState.interrupt) {
            case InterruptLevelEnum.Interrupt:
            // Cleared so ProcessStateCollection starts the new sequence instead of waiting.
            isSequenceRunning = false;
            _stateSequenceCollection.Clear();
            _stateSequence.Clear();
            
            _stateSequenceCollection.Enqueue(collection);
            ProcessStateCollection(userData);
            break;
            case InterruptLevelEnum.Append:
            _stateSequenceCollection.Enqueue(collection);
            ProcessStateCollection(userData);
            break;
            case InterruptLevelEnum.Ignored:
            Debug.LogWarning("Current sequence is not interruptable.");
            break;
            default:
            break;
        }
    }

    /// <summary>
    /// Dequeue throws on an empty queue, so a collection must have been enqueued first, as
    /// StartSequenceCollection does.
    /// </summary>
    public void ProcessStateCollection(object userData) {
        PetStateCollection collection = _stateSequenceCollection.Dequeue();
        // Count is read once because each Dequeue shrinks it; three states, for example, give
        // three iterations and leave the collection's own queue empty.
        int collectionCount = collection.stateSequence.Count;
        for(int i = 0; i < collectionCount; i++) {
            TileBaseState state = collection.stateSequence.Dequeue();
            // Each state carries the same userData, which is read back when the state is entered.
            state.SetDataObject(userData);
            _stateSequence.Enqueue(state);
        }

        // While a sequence is already running, the new states simply wait behind the queued ones.
        if (!isSequenceRunning) {
            GoToNextStateInSequecne();
        }
    }

    /// <summary>
    /// Enters the next queued state with the data stored on it and records the one after it in
    /// nextStateInSequence; with an empty queue it ends the sequence and falls back to the default
    /// state.
    /// </summary>
    public void GoToNextStateInSequecne() {
        isSequenceRunning = true;

        if(_stateSequence.Count > 0) {
            TileBaseState state = _stateSequence.Dequeue();
            // Read before the transition: if the dequeued state is the current one, leaving it
            // runs OnStateComplete, which would clear this data.
            object userData = state.GetDataObject();
            if (_stateSequence.Count > 0) {
                _nextStateInSequence = _stateSequence.Peek();
                Debug.Log("******************* next state " + _nextStateInSequence.stateName.ToString());
            } else {
                _nextStateInSequence = null;
                Debug.Log("******************* this is the last state of the sequence.");
            }

            GoToStateUnconditional(state, userData);
        } else {
            isSequenceRunning = false;
            GoToDefaultState();
        }
    }

    public void GoToDefaultState() {
        isSequenceRunning = false;
        // No transition happens when no default is set or when the machine is already in it; both
        // cases reach the warning.
        if (_defaultState != null && _currentState != _defaultState) {
            Debug.Log("In default state now.");
            GoToStateUnconditional(_defaultState, null);
        } else {
            Debug.LogWarning("FSM Warning: Default state is not set!");
        }
    }

    /// <summary>
    /// Runs even while an Ignored state is current and leaves the sequence queues untouched, unlike
    /// GoToState.
    /// </summary>
    public void GoToStateUnconditional(TileBaseState inState, object userData) {
        if (inState == null) {
            Debug.LogError("Can't go to empty state.");
            return;
        }
        _nextState = inState;
        _previousState = _currentState;
        _previousState.OnExit();
        // Raises completion for the state being left, which clears its data and fires
        // OnStateCompleteEvent.
        _previousState.OnStateComplete();

        _currentState = _nextState;
        // InitState runs on every entry, before OnEnter, so states recompute their container and
        // cast points each time.
        _currentState.InitState();
        _currentState.OnEnter(userData);

        _nextState = null;
    }

    public void GoToState(TileBaseState inState, object userData) {
        if (inState == null) {
            Debug.LogError("Can't go to empty state.");
            return;
        }
        // Refused only while a sequence is running and the current state is marked Ignored.
        if(isSequenceRunning && _currentState.interrupt == InterruptLevelEnum.Ignored) {
            Debug.LogWarning("Current State is not interruptable!");
            return;
        }
        _nextState = inState;
        _previousState = _currentState;
        _previousState.OnExit();
        _previousState.OnStateComplete();

        _currentState = _nextState;
        _currentState.InitState();
        _currentState.OnEnter(userData);

        _nextState = null;
        // A direct transition discards whatever sequence was pending.
        _stateSequenceCollection.Clear();
        _stateSequence.Clear();
    }

    public void GoToPreviousState() {
        if (_previousState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed. _previousState returned Null.");
            return;
        }
        // GoToState sets both fields itself and runs the old state's OnExit.
        object userData = _previousState.GetDataObject();
        GoToState(_previousState, userData);
    }

    /// <summary>
    /// Swaps in a registered state without calling OnExit on the current one or InitState on the
    /// new one, and calls the parameterless OnEnter.
    /// </summary>
    public void PushState(TileBaseState inState) {
        if (inState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
            return;
        }
        foreach (var state in _states) {
            if (state == inState) {
                _previousStateForPop = _currentState;
                _currentState =  state;
                _currentState.OnEnter();
                _statePushed = true;
                return;
            }
        }
        Debug.LogError(string.Format("{0}: {1} {2}", "Unable to PushState(", inState.ToString(), ") because state is not in List."));
    }

    /// <summary>
    /// Same steps as the single-argument overload.
    /// </summary>
    public void PushState(TileBaseState inState, object userData) {
        if (inState == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed");
            return;
        }
        foreach (var state in _states) {
            if (state == inState) {
                _previousStateForPop = _currentState;
                _currentState = state;
                _currentState.OnEnter();
                _statePushed = true;
                return;
            }
        }
        Debug.LogError(string.Format("{0}: {1} {2}", "Unable to PushState(", inState.ToString(), ") because state is not in List."));
    }

    /// <summary>
    /// Restores the state saved by the last push after calling OnExit on the pushed state; the
    /// restored state gets no OnEnter.
    /// </summary>
    public void PopState() {
        if (_previousStateForPop == null) {
            Debug.LogError("FSM ERROR: Null reference is not allowed. _previousStateForPop returned Null.");
            return;
        }
        foreach (var state in _states) {
            if (state == _previousStateForPop) {
                _currentState.OnExit();
                _currentState = _previousStateForPop;
                _statePushed = false;
                _previousStateForPop = null;
                return;
            }
        }
        Debug.LogError(string.Format("{0}: {1} {2}", "Unable to GoToPrevious", _previousStateForPop.ToString(), " because state is not in List anymore."));
    }

    /// <summary>
    /// Returns to the default state and drops any queued sequence states.
    /// </summary>
    public void StopCurrentState() {
        GoToDefaultState();
        _stateSequence.Clear();
    }

    // hook up tile manager for remove state after state complete
    private void OnStateComplete(object userData) {
        // The argument is the completed state itself, passed in by TileBaseState.OnStateComplete.
        TileBaseState state = userData as TileBaseState;
        if (OnStateCompleteEvent != null) {
            OnStateCompleteEvent(state);
        }
    }

    /// <summary>
    /// Relays an animation-finished signal to OnAnimationCompleteEvent listeners.
    /// </summary>
    public void OnAnimationComplete() {
        Debug.Log("Animation Completed!");
        if (OnAnimationCompleteEvent != null) {
            OnAnimationCompleteEvent();
        }
    }
}
