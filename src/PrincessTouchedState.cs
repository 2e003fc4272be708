/*
 * Touched state: entering it runs a normal behavior that picks the touched clip for the level
 * type, and exiting calls ResetState.
 */
using UnityEngine;

[System.Serializable]
public class PrincessTouchedState : PrincessBaseState {

	Task _rou;
	public PrincessTouchedState() : base() {
		stateName = StateEnum.TouchedState;
	}
	
	public override void OnUpdate() {
	}
	
	public override void OnEnter(object data) {
		
		princessBehavior = new PrincessNormalBehavior(this);
		princessBehavior.Behavior();
	}
	
	public override void OnExit() {
		ResetState();
	}
}
