/*
 * Plays a hit reaction when a Hit1State or Hit2State begins. Behavior picks the clip hash, damage,
 * effect and sound from the state name. It schedules the hit itself after the state's time in
 * seconds, and separately starts a frame-by-frame watch two frames later. The watch waits for the
 * hit clip to become current and then to play through. It then marks the state finished and, one
 * frame later, moves the sequence on if this state is still current.
 */
using UnityEngine;

public class PrincessBeHitBehavior : PrincessBehavior
{
	
    public PrincessBeHitBehavior(PrincessBaseState _princessBaseState) : base(_princessBaseState)
    {
    }

    // start in begin of the state;
    public override void Behavior()
    {
        princessBaseState.finished = false;
        // For any other state name the damage stays 0, hash keeps its earlier value, and no effect
        // or named sound plays.
        float _damage = 0;

        System.Action<Vector3> playEffect = null; 
        string SFX = string.Empty;
        
        switch (stateName)
        {
            case StateEnum.Hit1State:
                hash = _action.hit1Hash;

                _damage = ConfigContext.Instance.configFiles.Damage.Witch_Magic1Damage;

                playEffect = effect.PrincessBeHit;
                SFX = "PrincessHit1";

                break;
            case StateEnum.Hit2State:
                hash = _action.hit2Hash;
                
                _damage = ConfigContext.Instance.configFiles.Damage.Witch_Magic2Damage;

                playEffect = effect.BePoisoned;
                SFX = "PrincessHit2";

                break;
        }
        
        // Fires after princessBaseState.time seconds. The damage message is sent even if the state
        // was left meanwhile, but sound, animation, effect and shake play only while this state is
        // still current.
        ScheduledTaskManager.main.WaitFor(princessBaseState.time).Then(()=> {
            
            // if current state is not hit, but the countdown that hit come.
            if (ownerStateMachine.currentState != princessBaseState)
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, _damage); 
                return;
            }
            
            if (SFX != string.Empty)
            {
                SoundManager.PlaySFX(SoundManager.LoadFromGroup(SFX));   
            }
            
            SoundManager.PlaySFX(SoundManager.LoadFromGroup("WitchStrikeEffect"));

            // If the hit clip is already current, Play restarts it from the start; otherwise
            // CrossFade blends into it.
            if (_animator.GetCurrentAnimatorStateInfo(0).nameHash != hash )
            {
                _action.CrossFade(hash);    
            } else
            {
                _action.Play(hash);    
            }
                
            if (playEffect != null)
            {
                playEffect(princess.transform.position);
                playEffect = null;
            }

            if (princess.cameraShake != null)
            {
                // Shakes the princess's camera 30 times at amplitude 0.035, when a camera shake is
                // set.
                princess.cameraShake.shakeCount = 30;
                princess.cameraShake.amplitude = 0.035f;
                princess.cameraShake.Shake();
            }

            NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPrinBloodDecreaseDir, _damage);

        });
        
        ScheduledTaskManager.main.WaitForFrame(2).Then(()=> {
            CompareCurrentAnimator();
        });
    }
		
    // warning !!! it is necessary to wait 1 more frames for the animation.
    void CompareCurrentAnimator()
    {
        if (_animator == null)
        {
            return;
        }

        if (ownerStateMachine.currentState != princessBaseState)
        {
            return;
        }
        
        if (_animator.GetCurrentAnimatorStateInfo(0).nameHash != hash)
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(()=> {
                CompareCurrentAnimator();
            });
        } else {
            AnimationNormalizedTime();
        }
    }

    /// <summary>
    /// A normalizedTime above 1.0, such as 1.02, means the clip has run through once; until then it
    /// checks again each frame.
    /// </summary>
    void AnimationNormalizedTime()
    {
        if (_animator == null)
        {
            return;
        }

        if (ownerStateMachine.currentState != princessBaseState)
        {
            princessBaseState.finished = true;
            return;
        }

        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
        {    
            // wait for animation to perform.
            ScheduledTaskManager.main.WaitForFrame(1).Then(() => {
                AnimationNormalizedTime();
            });
        } else
        {
            if (ownerStateMachine.currentState != princessBaseState)
            {
                return;
            }

            princessBaseState.finished = true;
            
            ScheduledTaskManager.main.WaitForFrame(1).Then(() => { 
                // also need to check state again..
                if (ownerStateMachine.currentState == princessBaseState)
                {
                    ownerStateMachine.GoToNextStateInSequecne();
                }
            });
        }
    }
    
    /// <summary>
    /// Waits for the princess's current state to report finished, then advances the sequence one
    /// frame later if this state is still current.
    /// </summary>
    void WaitEvilness()
    {
        if (!princess._petStateMachine.currentState.finished)
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(() => {
                WaitEvilness();
            });
        } else
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(() => {
                if (ownerStateMachine.currentState == princessBaseState)
                {
                    ownerStateMachine.GoToNextStateInSequecne();
                }
            });
        }
    }
}
