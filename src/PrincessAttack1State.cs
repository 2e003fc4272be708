/*
 * Attack1 state: entering it builds a fight behavior bound to this state and runs it once, and
 * exiting calls the base ResetState.
 */
using UnityEngine;

[System.Serializable]
public class PrincessAttack1State : PrincessBaseState {
	
	public PrincessAttack1State() : base() {
		stateName = StateEnum.Attack1;
	}
	
	public override void OnUpdate() {
	}
	
	public override void OnEnter(object data) {
		princessBehavior = new PrincessFightBehavior(this);
		princessBehavior.Behavior();
	}
	
	public override void OnExit() {
		ResetState();
	}
}
