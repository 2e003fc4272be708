/*
 * Magic1 state: entering it runs a fight behavior, which plays the flame magic clip and effect,
 * and exiting calls ResetState.
 */
using UnityEngine;
[System.Serializable]
public class PrincessMagic1State:PrincessBaseState {
	public PrincessMagic1State () : base()
	{
		stateName = StateEnum.Magic1;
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
