/*
 * Drives one attack or magic animation for the state it was built for, then advances the princess
 * state machine when the animation ends. Behavior picks the animator hash, sound group and effect
 * from the state name, starts the clip, plays the sound and schedules the effect after a delay. It
 * then polls each frame: CompareCurrentAnimator waits until the animator has entered the clip, and
 * AnimationNormalizedTime waits until the clip passes 95 percent, sets finished, and one frame
 * later moves the sequence on. Each scheduled step first checks that its state is still the
 * machine's current one, so a state change stops the chain.
 */
using UnityEngine;

public class PrincessFightBehavior : PrincessBehavior
{
	/// <summary>
	/// Position captured at construction; effects spawn here even if the princess moves afterwards.
	/// </summary>
	Vector3 pos;
	float h = 1.1f;

	public PrincessFightBehavior (PrincessBaseState _princessBaseState) : base(_princessBaseState)
	{
		pos = princess.transform.position;
	}
	
	public override void Behavior ()
	{
		// Does nothing if another state took over before this ran, or if the game has ended.
		if ( ownerStateMachine.currentState != princessBaseState || ConditionManager.Instance.isGameOver )
			return;
		
		
		if(_animator == null)
			return;

		string SFX = string.Empty;
		float sfxInterval = 0;
		System.Action<Vector3> playEffect = null;

		switch(stateName)
		{
			case StateEnum.Magic1:
				hash = _action.magic1Hash;
				sfxInterval = 0.5f;
				SFX = "PrincessMagic";
				playEffect = effect.FlameMagic;
				break;
			
			case StateEnum.Magic2:
				hash = _action.magic2Hash;
				sfxInterval = 0f;
				SFX = "PrincessMagic";
				playEffect = effect.FrozenMagic;
				break;

			case StateEnum.Attack1:
				hash = _action.attack1Hash;
				sfxInterval = 0.2f;
				SFX = "PrincessAttack";
				playEffect = effect.MagicAttack;
				break;

			case StateEnum.Attack2:
				hash = _action.attack2Hash;
				sfxInterval = 0.2f;
				SFX = "PrincessAttack";
				playEffect = effect.AttackAdvanced;
				break;

			// Any other state name has no fight clip, so control goes straight to the next queued
			// state.
			default:
				ownerStateMachine.GoToNextStateInSequecne();
				return;
		}



		// Cross-fades into a different clip; when layer 0 is already in this clip, Play is used
		// instead.
		if ( hash != _animator.GetCurrentAnimatorStateInfo(0).nameHash )
		{
			_action.CrossFade(hash);
		}
		else{
			_action.Play(hash);
		}
		
		if(SFX != string.Empty)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup(SFX));
		}

		if (playEffect != null){
			// The effect fires sfxInterval seconds later, for example after 0.5 s for Magic1 and
			// at once for Magic2, and only if this state is still current by then.
			ScheduledTaskManager.main.WaitFor(sfxInterval)
				.Then(
					()=>{
						if (ownerStateMachine.currentState == princessBaseState)
						{
							playEffect(pos);
						}
						playEffect = null;
					}
				);
		}
		
		// Cleared here and set again once the clip passes 0.95, so other code can poll whether
		// this state is done.
		princessBaseState.finished = false;

		// Waits two frames so the animator has started the transition before its hash is checked.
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
		{
			return;
		}
		
		if ( ownerStateMachine.currentState != princessBaseState )
		{
			return;
		}
		#endregion
		
		// Still transitioning: check again next frame until layer 0 reports the requested clip.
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
		{
			return;
		}
		
		if ( ownerStateMachine.currentState != princessBaseState )
		{
			return;
		}
		#endregion
		
		// The clip counts as done once its normalized time is past 0.95; at 0.96, for example,
		// finished is set, whereas the normal behavior waits until past 1.0.
		if ( _animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= .95f )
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
			{
				return;
			}
			#endregion

			princessBaseState.finished = true;
			// Advances one frame after flagging finished, and only if no other state has replaced
			// this one in the meantime.
			ScheduledTaskManager.main.WaitForFrame(1)
				.Then(
					()=>{
						if (ownerStateMachine.currentState == princessBaseState){
							ownerStateMachine.GoToNextStateInSequecne();
						}
					}
				);
		}
	}

	/// <summary>
	/// Polls each frame until the witch's current state reports finished, then advances the
	/// princess sequence one frame later if this state is still current.
	/// </summary>
	void WaitEvilness()
	{
		if ( !(witch._witchStateMachine.currentState.finished))
		{
			ScheduledTaskManager.main.WaitForFrame(1)
				.Then(
					()=>{
						WaitEvilness();
					}
				);
		}
		else {
			ScheduledTaskManager.main.WaitForFrame(1)
				.Then(
					()=>{
						if (ownerStateMachine.currentState == princessBaseState)
							ownerStateMachine.GoToNextStateInSequecne();
					}
				);
		}
	}
}
