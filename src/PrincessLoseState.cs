/*
 * Lose state: entering it runs a normal behavior that plays the lose clip and then notifies the
 * hamster, and exiting calls ResetState.
 */
using UnityEngine;

public class PrincessLoseState : PrincessBaseState {

	public PrincessLoseState() : base() {
		stateName = StateEnum.LoseState;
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
