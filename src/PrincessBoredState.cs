/*
 * Bored state: entering it runs a normal behavior once, which picks the bored clip for the level
 * type, and exiting calls ResetState.
 */
using UnityEngine;

public class PrincessBoredState : PrincessBaseState {
	
	public PrincessBoredState() : base() {
		stateName = StateEnum.BoredState;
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
