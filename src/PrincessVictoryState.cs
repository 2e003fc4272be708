/*
 * Victory state: entering it runs a normal behavior that plays the victory clip and star effect
 * and then notifies the hamster, and exiting calls ResetState.
 */
using UnityEngine;
[System.Serializable]
public class PrincessVictoryState : PrincessBaseState {
	public PrincessVictoryState () : base()
	{
		stateName = StateEnum.VictoryState;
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
