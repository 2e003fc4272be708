/*
 * Hit2 state: its wait time comes from the config's Princess_hit2 entry, entering it runs a be-hit
 * behavior bound to this state, and exiting calls ResetState.
 */
using UnityEngine;

[System.Serializable]
public class PrincessHit2State : PrincessBaseState {

	int hash;

	public PrincessHit2State() : base() {
		time = ConfigContext.Instance.configFiles.WaitTime.Princess_hit2;
		stateName = StateEnum.Hit2State;
	}
	
	public override void OnUpdate() {}
	
	public override void OnEnter(object data) {
		
		princessBehavior = new PrincessBeHitBehavior(this);
		princessBehavior.Behavior();
	}
	
	public override void OnExit() {
		ResetState();
	}
}
