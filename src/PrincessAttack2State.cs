/*
 * Attack2 state: entering it builds a fight behavior bound to this state, which plays the advanced
 * attack, and exiting calls ResetState.
 */
using UnityEngine;

[System.Serializable]
public class PrincessAttack2State : PrincessBaseState {
	
	public PrincessAttack2State() : base() {
		stateName = StateEnum.Attack2;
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
