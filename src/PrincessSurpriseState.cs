/*
 * Surprise state: entering it runs a normal behavior that picks the surprise clip for the level
 * type, and exiting calls ResetState.
 */
using UnityEngine;

public class PrincessSurpriseState : PrincessBaseState {

	public PrincessSurpriseState() : base() {
		stateName = StateEnum.Surprise;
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
