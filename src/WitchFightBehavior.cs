/*
 * Plays the witch's Magic1 or Magic2 attack. It picks hash, sound and effect from the state name
 * and starts the animation. After the time delay, it spawns the effect at the witch if the state
 * is still current. It then polls each frame until the attack animation has played through, and
 * advances the state machine.
 */
using UnityEngine;

using System;
public class WitchFightBehavior : WitchBehavior
{

    public WitchFightBehavior(WitchBaseState _evilnessBaseState) : base(_evilnessBaseState)
    {
    }

    public override void Behavior()
    {
        witchBaseState.finished = false;
        string sfxName = string.Empty;
        float time = 0;
        Action<Vector3> playEffect = null;
        // There is no default case. For any other state name, hash keeps its previous value (0 on
        // a new behavior) and no sound or effect is chosen.
        switch (stateName)
        {
            case WitchStateEnum.Magic1State:
                {
                    hash = _action.magic1Hash;
                    sfxName = "WitchAttack1";
                    playEffect = EffectLibrary.GetInstance().AngryMagic;
                }
                break;
            case WitchStateEnum.Magic2State:
                {
                    hash = _action.magic2Hash;
                    sfxName = "WitchAttack2";
                    playEffect = EffectLibrary.GetInstance().PoisonMagicEffect;
                }
                break;
        }

        // The same animation already current restarts from frame 0; otherwise the animator
        // cross-fades into it.
        if (_animator.GetCurrentAnimatorStateInfo(0).nameHash == hash)
        {
            _action.Play(hash);
        }
        else
        {
            _action.CrossFade(hash);
        }

        if (sfxName != string.Empty)
        {
            SoundManager.PlaySFX(SoundManager.LoadFromGroup(sfxName));
        }

        // time is 0 here, so the wait is zero seconds. The effect spawns only if this state is
        // still current at that point.
        ScheduledTaskManager.main.WaitFor(time).Then(() =>
        {
            if (ownerStateMachine.currentState != witchBaseState)
            {
                return;
            }
            if (playEffect != null)
            {
                playEffect(witch.transform.position);
                playEffect = null;
            }
        });

        ScheduledTaskManager.main.WaitForFrame(2).Then(() =>
        {
            CompareCurrentAnimator();
        });
    }

    void CompareCurrentAnimator()
    {
        if (_animator == null)
            return;
        if (ownerStateMachine.currentState != witchBaseState)
            return;
        if (_animator.GetCurrentAnimatorStateInfo(0).nameHash != hash)
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {
                CompareCurrentAnimator();
            });
        else
        {
            AnimationNormalizedTime();
        }
    }

    void AnimationNormalizedTime()
    {
        if (_animator == null)
            return;

        // Unlike the hit and normal behaviors, a replaced attack state is still marked finished,
        // so anything polling finished is released.
        if (ownerStateMachine.currentState != witchBaseState)
        {
            witchBaseState.finished = true;
            return;
        }
        // Polling continues strictly below 1, so the attack completes as soon as normalized time
        // reaches 1.
        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {
                AnimationNormalizedTime();
            }); ;
        }
        else
        {
            if (ownerStateMachine.currentState != witchBaseState)
                return;

            witchBaseState.finished = true;
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {
                if (ownerStateMachine.currentState == witchBaseState)
                    ownerStateMachine.GoToNextStateInSequecne();
            });
        }
    }
    
    void WaitPet()
    {
        // Polls every frame for the pet's current state to report finished, then advances only if
        // this state is still current.
        if (!princess._petStateMachine.currentState.finished)
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {
                WaitPet();
            });
        }
        else
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {
                if (ownerStateMachine.currentState == witchBaseState)
                    ownerStateMachine.GoToNextStateInSequecne();
            });
        }
    }
}
