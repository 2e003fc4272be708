/*
 * Combo2 state: entering it runs a normal behavior, whose switch has no Combo2 case, so it
 * advances the owner's sequence at once.
 */
using UnityEngine;

public class PrincessCombo2State : PrincessBaseState {
	
	public PrincessCombo2State() : base() {
		stateName = StateEnum.Combo2;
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
