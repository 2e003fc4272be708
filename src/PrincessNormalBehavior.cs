/*
 * Plays the non-combat reaction animations (touched, victory, perf, bored, lose and surprise) for
 * the state it was built for. Behavior picks a side-view hash in battle levels and a front-view
 * hash otherwise, starts the clip, and spawns the star effect for victory. It then polls each
 * frame, as the fight behavior does: first it waits for the animator to enter the clip, then it
 * waits until the clip is past one full play. Victory and lose end by sending a message to the
 * hamster, and the other states advance the machine's sequence.
 */
using UnityEngine;
public class PrincessNormalBehavior : PrincessBehavior
{
	public PrincessNormalBehavior (PrincessBaseState _petBaseState) : base(_petBaseState)
	{
	}
 
	public override void Behavior ()
	{
		string SFX = string.Empty;
		float sfxInterval = 0;
		System.Action<Vector3> playEffect = null;

		// Battle levels use side-view clips; every other level type uses the front-facing
		// variants.
		if (TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle) {
			switch(stateName)
			{
				case StateEnum.TouchedState:
					hash = _action.touchedHash;
					break;
				
				case StateEnum.VictoryState:
					playEffect = effect.StarDrop;
					hash = _action.victoryHash;
					break;
				
				case StateEnum.PerfState:
					hash = _action.perfHash;
					break;
				
				case StateEnum.BoredState:
					hash = _action.boredHash;
					break;
				
				case StateEnum.LoseState:
					hash = _action.loseHash;
					sfxInterval = 0.5f;
					break;

				case StateEnum.Surprise:
					hash = _action.surpriseHash;
					break;	
				// A state without a reaction clip here skips ahead in the owner's sequence.
				default:
					ownerStateMachine.GoToNextStateInSequecne();
					return;
			}
		}
		else{
			switch(stateName)
			{
				case StateEnum.TouchedState:
					hash = _action.touchedFrontHash;
					break;
				
				case StateEnum.VictoryState:
					hash = _action.victoryFrontHash;
					playEffect = effect.StarDrop;
					break;
				
				case StateEnum.PerfState:
					hash = _action.perfFrontHash;
					break;
				
				case StateEnum.BoredState:
					hash = _action.boredFrontHash;
					break;
				
				case StateEnum.LoseState:
					hash = _action.loseFrontHash;
					sfxInterval = 0.5f;
					break;

				case StateEnum.Surprise:
					hash = _action.surpriseFrontHash;
					break;	
				default:
					ownerStateMachine.GoToNextStateInSequecne();
					return;
			}
		}

		// Plays the clip directly when layer 0 is already in it, and cross-fades from the current
		// clip otherwise.
		if ( _animator.GetCurrentAnimatorStateInfo(0).nameHash == hash )
			_action.Play(hash);
		else
			_action.CrossFade(hash);


		// The victory star drop spawns at once at the princess's current position, with no delay.
		if (playEffect != null){
			playEffect(princess.transform.position);
			playEffect = null;
		}
		else if(SFX != string.Empty){
			ScheduledTaskManager.main.WaitFor(sfxInterval)
				.Then(
					()=>{
						SoundManager.PlaySFX(SoundManager.LoadFromGroup(SFX));
					}
				);
		}

		// Waits two frames so the new clip is active before its hash is polled.
		ScheduledTaskManager.main.WaitForFrame(2)
			.Then(
				()=>{
					CompareCurrentAnimator();
				}
			);
	}

	void CompareCurrentAnimator()
	{
		#region DETECTOR
		if ( _animator == null )
			return;
		
		if ( ownerStateMachine.currentState != princessBaseState )
			return;
		#endregion
		
		if ( !(_animator.GetCurrentAnimatorStateInfo(0).nameHash == hash) )
		{
			ScheduledTaskManager.main.WaitForFrame(1)
				.Then(
					()=>{
						CompareCurrentAnimator();
					}
				);
		}
		else
			AnimationNormalizedTime();
	}

	void AnimationNormalizedTime()
	{		
		#region DETECTOR
		if ( _animator == null )
			return;
		
		if ( ownerStateMachine.currentState != princessBaseState )
			return;
		#endregion
		
		// Waits until normalized time exceeds 1, one full play of the clip, which is later than
		// the fight behavior's 0.95 cutoff.
		if ( _animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f )
		{
			ScheduledTaskManager.main.WaitForFrame(1)
				.Then(
					()=>{
						AnimationNormalizedTime();
					}
				);
		}
		else {

			#region DETECTOR
			if ( ownerStateMachine.currentState != princessBaseState )
				return;
			#endregion

			// Victory and lose pass control to the hamster by message and leave the sequence where
			// it is; every other state advances it.
			if (princessBaseState.stateName == StateEnum.VictoryState)
				NotifyUtil.SendNotifyToHamster("OnWin", null);
			else if (princessBaseState.stateName == StateEnum.LoseState)
				NotifyUtil.SendNotifyToHamster("Lose", null); 
			else 
				ownerStateMachine.GoToNextStateInSequecne();
		}
	}

}
