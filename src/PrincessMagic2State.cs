/*
 * Magic2 state: entering it runs a fight behavior, which plays the frozen magic clip and effect,
 * and exiting calls ResetState.
 */
using UnityEngine;
[System.Serializable]
public class PrincessMagic2State:PrincessBaseState {
	public PrincessMagic2State () : base()
	{
		stateName = StateEnum.Magic2;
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
