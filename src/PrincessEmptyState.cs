/*
 * Idle placeholder state: entering it cross-fades to the side idle in battle levels and to the
 * front idle otherwise, and exiting calls ResetState.
 */
using UnityEngine;
[System.Serializable]
public class PrincessEmptyState : PrincessBaseState {
	public PrincessEmptyState () : base()
	{
		stateName = StateEnum.EmptyState;
	}
	public override void OnEnter(object data) {
		
		if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
			_action.IdleCrossFade();
		else
			_action.IdleFrontCrossFade();
	}
	
	public override void OnExit() {
		ResetState();
	}
}
