/*
 * Perf state: entering it runs a normal behavior that picks the perf clip for the level type, and
 * exiting calls ResetState.
 */
using UnityEngine;

[System.Serializable]
public class PrincessPerfState : PrincessBaseState {
	
	public PrincessPerfState() : base() {
		stateName = StateEnum.PerfState;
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
