/*
 * A finite-state machine component that drives the princess's animation states. Start builds the
 * animator wrapper and queues, then enters an empty default state. Callers pass in collections of
 * states; depending on the current state's interrupt level, a collection replaces the running
 * sequence, is appended to it, or is dropped. GoToNextStateInSequecne then takes the states one by
 * one as each behavior finishes, and falls back to the default when the queue is empty. Unity
 * update, trigger and collision callbacks go to the current state, and a separate push/pop pair
 * swaps the current state without completion events.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
[Serializable]
public class PrincessStateMachine : MonoBehaviour{
	public delegate void StateCompleteHandler(PrincessBaseState state);
	/// <summary>
	/// Raised with the previous state whenever a transition completes it.
	/// </summary>
	public event StateCompleteHandler OnStateCompleteEvent;

	public delegate void AnimationCompleteHandler();
	public event AnimationCompleteHandler OnAnimationCompleteEvent;

	//Properties	
	StateEnum _currentStateName;

	public StateEnum currentStateName{
		get{return _currentStateName;}
		set { _currentStateName = value;}
	}

	List<PrincessBaseState> _states;
	PrincessBaseState _defaultState;
	/// <summary>
	/// The running queue of states; its front is the next state GoToNextStateInSequecne enters.
	/// </summary>
	Queue<PrincessBaseState> _stateSequence;
	/// <summary>
	/// Collections waiting to be flattened into _stateSequence, in arrival order.
	/// </summary>
	Queue<PrincessStateCollection2> _stateSequenceCollection;
	
	PrincessBaseState _previousState;
	/// <summary>
	/// The state to return to on PopState; it is null when nothing is pushed.
	/// </summary>
	PrincessBaseState _previousStateForPop;
	public bool _statePushed;
	[SerializeField]
	PrincessBaseState _currentState;
	PrincessBaseState _nextState;
	/// <summary>
	/// A peek at the state after the current one in the sequence, or null when the current one is
	/// the last.
	/// </summary>
	PrincessBaseState _nextStateInSequence;
	
	public List<PrincessBaseState> states {
		get{return _states;}
		set { _states = value;}
	}

	public PrincessBaseState defaultState {
		get{return _defaultState;}
	}

	public Queue<PrincessStateCollection2> stateCollection {
		get{return _stateSequenceCollection;}
	}

	public PrincessBaseState previousState {
		get{return _previousState;}
	}

	public PrincessBaseState currentState {
		get{return _currentState;}
	}

	public PrincessBaseState NextState {
		get{return _nextState;}
	}

	public PrincessBaseState nextStateInSequence {
		get{return _nextStateInSequence;}
	}

	/// <summary>
	/// True while states are being taken from the sequence; GoToState refuses to switch while this
	/// is set and the current state's interrupt level is Ignored.
	/// </summary>
	public bool isSequenceRunning = false;

	public Princess _princess;
	public Witch _witch;

	public PrincessAction action;
	
	void Awake(){}
	
	/// <summary>
	/// Order matters here: the queues must exist before InitStates runs, because the GoToState call
	/// inside it clears them.
	/// </summary>
	void Start () {
		_princess = GetComponent<Princess>();
		action = new PrincessAction(_princess.animator);
		_states = new List<PrincessBaseState> ();
		_stateSequenceCollection = new Queue<PrincessStateCollection2> ();
		_stateSequence = new Queue<PrincessBaseState> ();
		InitStates();
	}

	void Update () {
		_currentState.OnUpdate();
		OnUpdate();
	}

	public void OnUpdate (){}
	
	public void FixedUpdate (){
		_currentState.OnFixedUpdate();
		OnFixedUpdate();
	}
	
	public void OnFixedUpdate (){}
	
	public void LateUpdate (){
		_currentState.OnLateUpdate();
		_currentState.Reason();
	}
	
	public void OnTriggerEnter(Collider other){
		_currentState.DoOnTriggerEnter (other);
		DoOnTriggerEnter (other);
	}
	public void DoOnTriggerEnter(Collider other){}

	public void OnTriggerStay(Collider other){		
		_currentState.DoOnTriggerStay (other);
		DoOnTriggerStay (other);
	}
	public void DoOnTriggerStay(Collider other){}
	
	public void OnTriggerExit(Collider other){		
		_currentState.DoOnTriggerExit (other);
		DoOnTriggerExit (other);
	}
	public void DoOnTriggerExit(Collider other){}

	public void OnCollisionEnter(Collision other){
		_currentState.DoOnCollisionEnter (other);
		DoOnCollisionEnter (other);
	}
	public void DoOnCollisionEnter(Collision other){}

	public void OnCollisionStay(Collision other){		
		_currentState.DoOnCollisionStay (other);
		DoOnCollisionStay (other);
	}
	public void DoOnCollisionStay(Collision other){}
	
	public void OnCollisionExit(Collision other){		
		_currentState.DoOnCollisionExit (other);
		DoOnCollisionEnter (other);
	}
	public void DoOnCollisionExit(Collision other){}

	/// <summary>
	/// The empty state becomes both current and default, then GoToState exits and re-enters that
	/// same object, so its entry idle cross-fade runs.
	/// </summary>
	void InitStates(){
		_currentState = new PrincessEmptyState();
		SetDefaultState(_currentState);
		GoToState(_defaultState,null);
	}

	public void AddState(PrincessBaseState inState) {
		
		if ( inState == null){
			Debug.LogError("FSM ERROR: Null reference is not allowed");
			return;
		}
		
		// The first state added becomes both current and default and is entered at once; later
		// states are only registered.
		if ( _states.Count == 0 ){

			_states.Add(inState);
			_currentState = inState;
			_defaultState = inState;
			
			_currentState.ownerStateMachine = this;
			inState.OnStateCompleted += OnStateComplete;
			
			_currentStateName = inState.stateName;
			
			_currentState.InitState();
			
			_currentState.OnEnter();
			
		}else{
			_previousState = _currentState;
			inState.ownerStateMachine = this;
			_states.Add(inState);
		}
	}

	public void AddState(PrincessBaseState inState, StateEnum stateName) {
		inState.stateName = stateName;
		
		if (inState == null)
			Debug.LogError("FSM ERROR: Null reference is not allowed");
	
		if ( _states.Count == 0 ){

			_states.Add(inState);
			
			_currentState = inState;
			_defaultState = inState;
			
			_currentState.ownerStateMachine = this;
			
			inState.OnStateCompleted += OnStateComplete;
			
			_currentState.OnEnter();
			
		}else{
			
			// The same object already in the list is rejected with an error and not added twice.
			foreach (PrincessBaseState state in _states){
				if( state == inState ){
					Debug.LogError(string.Format("{0}: {1} {2}", "Unable to Add State", inState.ToString(), "because state has already been added."));
					return;
				}
			}

			_previousState = _currentState;
			inState.ownerStateMachine = this;
			_states.Add(inState);
		}
	}

	public void SetDefaultState(PrincessBaseState inState) {
		
		if ( inState == null ){
			return;
		}
		
		inState.ownerStateMachine = this;
		_defaultState = inState;
	}

	public void DeleteState(PrincessBaseState inState) {
		
		if ( inState == null){
			Debug.LogError("FSM ERROR: Null reference is not allowed");
			return;
		}
		
		// Returning straight after Remove stops the loop from enumerating the list it just
		// changed.
		foreach (PrincessBaseState state in _states){
			
			if( state == inState ){
				_states.Remove(state);
				return;
			}
		}
		
		Debug.LogError(string.Format("{0}: {1} {2}", "Unable to Delete State", inState.ToString(), "because state is not in List."));
	}

	/// <summary>
	/// The current state's interrupt level decides the outcome: Replace drops all queued work and
	/// starts this collection, Append queues it behind pending work, and Ignored drains it without
	/// running anything, only telling the UI about each Hit1 state it holds.
	/// </summary>
	public void StartSequenceCollection(PrincessStateCollection2 collection, object userData) {

		if (_currentState.interrupt == InterruptLevelEnum.Replace) {
			// Cleared so that ProcessStateCollection starts the new sequence at once instead of
			// waiting for the old one to finish.
			isSequenceRunning = false;
			_stateSequenceCollection.Clear();
			_stateSequence.Clear();
			
			_stateSequenceCollection.Enqueue(collection);
			ProcessStateCollection(userData);
		}
		else if (_currentState.interrupt == InterruptLevelEnum.Append) {
			_stateSequenceCollection.Enqueue(collection);
			ProcessStateCollection(userData);
			
		}
		else if (_currentState.interrupt == InterruptLevelEnum.Ignored) {
			// The count is read once because Dequeue shrinks the queue during the loop.
			int temp = collection.stateSequence.Count;
			for (int i = 0; i < temp; i++) {
				PrincessBaseState state = collection.stateSequence.Dequeue();
				if (state.stateName == StateEnum.Hit1State)
					NotifyUtil.SendNotifyToUI(UIMessageEnum.OnEnemyAttack, null);
			}
		}
	}

	/// <summary>
	/// Takes the oldest pending collection, stamps each of its states with userData and appends
	/// them to the running sequence, stepping at once only when nothing is running. For example,
	/// one state left plus an appended collection of two gives three queued states, entered in that
	/// order.
	/// </summary>
	public void ProcessStateCollection(object userData) {
		PrincessStateCollection2 collection = _stateSequenceCollection.Dequeue ();
		
		int temp = collection.stateSequence.Count;
		for (int i = 0; i < temp; i++) {
			PrincessBaseState state = collection.stateSequence.Dequeue();
			state.SetDataObject(userData);
			_stateSequence.Enqueue(state);
		}
		
		if (!isSequenceRunning)
			GoToNextStateInSequecne();
	}
	
	/// <summary>
	/// Behaviors call this when their clip ends. Each call dequeues one state, records the state
	/// after it as nextStateInSequence and enters it with its stored data; an empty queue ends the
	/// sequence and returns to the default state.
	/// </summary>
	public void GoToNextStateInSequecne() {
		isSequenceRunning = true;
		if (_stateSequence.Count > 0) {
			PrincessBaseState state = _stateSequence.Dequeue();
			object stateData = state.GetDataObject();
			
			if (_stateSequence.Count > 0) {
				_nextStateInSequence = _stateSequence.Peek();
			} else {
				_nextStateInSequence = null;
			}
			
			GoToStateInternal(state, stateData);
		} else {
			isSequenceRunning = false;
			GoToDefaultState();
		}
	}

	public void GoToDefaultState() {
		isSequenceRunning = false;
		// No transition takes place when the default is missing or already current; both cases
		// reach the warning.
		if (_defaultState != null && _currentState != _defaultState){
			GoToStateInternal(_defaultState,null);
		}
		else{
			Debug.LogWarning ("FSM Warning: Default state is not set!");
		}
	}

	void OnStateComplete(object userData) {
		 
		PrincessBaseState state = userData as PrincessBaseState;
		
		if (OnStateCompleteEvent != null) {
			OnStateCompleteEvent(state);
		}
	}

	public void OnAnimationComplete() {
	
		Debug.Log ("Animation Completed!");
		if (OnAnimationCompleteEvent != null){
			OnAnimationCompleteEvent();
		}
	}

	/// <summary>
	/// A transition that leaves the queues untouched, used while stepping through a sequence. It
	/// exits the old state, raises its completion, moves the completion subscription, then inits
	/// and enters the new one. _currentState is assigned before OnEnter, so a behavior's
	/// currentState checks already see its own state, while currentStateName still holds the old
	/// name during OnEnter.
	/// </summary>
	public void GoToStateInternal(PrincessBaseState inState, object userData) {
		
		if (inState == null)
			return;
		
		_nextState = inState;
		
		_previousState = _currentState;
		
		_previousState.OnExit();

		_previousState.OnStateComplete();
	
		_previousState.OnStateCompleted -= OnStateComplete;
		
		_currentState = _nextState;
	
		_currentState.OnStateCompleted += OnStateComplete;
		
		_currentState.ownerStateMachine = this;
				
		_currentState.InitState();
		
		_currentState.OnEnter(userData);
		
		_currentStateName = inState.stateName;
		
		_nextState = null;
	
	}
	
	/// <summary>
	/// A direct transition from outside a sequence: it is refused while a sequence runs under an
	/// Ignored state, and otherwise it discards every queued state and collection before switching,
	/// in the same exit and enter order as GoToStateInternal.
	/// </summary>
	public void GoToState(PrincessBaseState inState, object userData) {

		if (inState == null)
			return;
		
		if (isSequenceRunning && _currentState.interrupt == InterruptLevelEnum.Ignored)
			return;

		_stateSequenceCollection.Clear();
		_stateSequence.Clear ();
		
		_nextState = inState;
		
		_previousState = _currentState;
		
		_previousState.OnExit();
		
		_previousState.OnStateComplete();

		_previousState.OnStateCompleted -= OnStateComplete;

		_currentState = _nextState;
		
		_currentState.OnStateCompleted += OnStateComplete;
		
		_currentState.ownerStateMachine = this;

		_currentState.InitState();
		
		_currentState.OnEnter(userData);
		
		_currentStateName = inState.stateName;
		
		_nextState = null;
	}

	/// <summary>
	/// Goes to the default state first, so the default's entry runs before the sequence queue is
	/// emptied.
	/// </summary>
	public void StopCurrentState() {
		GoToDefaultState();
		_stateSequence.Clear ();
	}


	/// <summary>
	/// Re-enters the previous state with the data it stored; because GoToState clears the queues,
	/// this also abandons any running sequence.
	/// </summary>
	public void GoToPreviousState(){
		
		if (_previousState == null)
			return;

		object stateObject = _previousState.GetDataObject();
		GoToState(_previousState, stateObject);
		
	}	
	
	/// <summary>
	/// Makes a registered state current for a while: only its OnEnter runs, with no exit on the old
	/// state, no completion event and no change of subscription; PopState restores the saved state.
	/// </summary>
	public void PushState(PrincessBaseState inState) {
		
		if ( inState == null){
			Debug.LogError("FSM ERROR: Null reference is not allowed");
			return;
		}
		
		foreach (PrincessBaseState state in _states){
			if( state == inState ){
				
				_previousStateForPop = _currentState;
				
				_currentState = state;
				
				_currentState.OnEnter();
				
				_statePushed = true;
				
				return;
			}
		}
		
		Debug.LogError(string.Format("{0}: {1} {2}", "Unable to PushState(", inState.ToString(), ") because state is not in List."));
	}

	public void PushState(PrincessBaseState inState, object userData) {
		
		if ( inState == null){
			Debug.LogError("FSM ERROR: Null reference is not allowed");
			return;
		}
		
		foreach (PrincessBaseState state in _states){
			if( state == inState ){
				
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
	/// Exits the pushed state and restores the saved one without calling its OnEnter; it logs an
	/// error if nothing was pushed or if the saved state has been deleted from the list since.
	/// </summary>
	public void PopState() {
		
		if (_previousStateForPop == null){
			Debug.LogError("FSM ERROR: Null reference is not allowed. _previousStateForPop returned Null.");
			return;
		}
		
		foreach (PrincessBaseState state in _states){
			if( state == _previousStateForPop ){
				
				_currentState.OnExit();
				
				_currentState = _previousStateForPop;
				
				_statePushed = false;
				_previousStateForPop = null;
				
				return;
			}
		}
		
		Debug.LogError(string.Format("{0}: {1} {2}", "Unable to GoToPrevious", _previousStateForPop.ToString(), " because state is not in List anymore."));
	}

}
