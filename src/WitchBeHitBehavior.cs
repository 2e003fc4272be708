/*
 * Plays a witch hit reaction. After waiting the state's time, it picks damage, animation hash,
 * sound and effect from the state name. If the state is still current, it plays them, shakes the
 * camera and reports the damage to the UI. It then polls once per frame, first until the animator
 * shows the hit animation and then until that animation has run past normalized time 1, and moves
 * the machine to the next state. Each scheduled step re-checks that this state is still current,
 * so a replaced state stops its polling.
 */
using UnityEngine;
using System;
public class WitchBeHitBehavior : WitchBehavior
{

    public WitchBeHitBehavior(WitchBaseState _witchBaseState) : base(_witchBaseState)
    {

    }

    public override void Behavior()
    {
        // Cleared at the start; set again only when the hit animation completes.
        witchBaseState.finished = false;
        ScheduledTaskManager.main.WaitFor(witchBaseState.time).Then(() =>
        {
            if (_animator == null)
                return;
            // Once the game is over nothing happens, and the sequence does not advance either.
            if (ConditionManager.Instance.isGameOver)
                return;
            float damage = 0;
            string sfxName = string.Empty;
            Action<Vector3> playEffect = null;
            switch (stateName)
            {
                case WitchStateEnum.HitByAttack1:
                    damage = ConfigContext.Instance.configFiles.Damage.Princess_Attack1Damage;
                    hash = _action.hitByAttack1Hash;
                    sfxName = "WitchHit1";
                    playEffect = EffectLibrary.GetInstance().BeLightingedEffect;
                    break;
                case WitchStateEnum.HitByAttack2:
                    damage = ConfigContext.Instance.configFiles.Damage.Princess_Attack2Damage;
                    hash = _action.hitByAttack2Hash;
                    sfxName = "WitchHit1";
                    playEffect = EffectLibrary.GetInstance().BeLightingedEffect;
                    break;
                case WitchStateEnum.HitByMagic1:
                    damage = ConfigContext.Instance.configFiles.Damage.Princess_Magic1Damage;
                    hash = _action.hitByMagic1Hash;
                    playEffect = EffectLibrary.GetInstance().Fire;
                    sfxName = "WitchHit2";
                    break;
                case WitchStateEnum.HitByMagic2:
                    damage = ConfigContext.Instance.configFiles.Damage.Princess_Magic2Damage;
                    hash = _action.hitByMagic2Hash;
                    playEffect = EffectLibrary.GetInstance().Frozen;
                    sfxName = "WitchHit2";
                    break;
                // A state name that is not a hit skips the reaction and advances the sequence at
                // once.
                default:
                    ownerStateMachine.GoToNextStateInSequecne();
                    return;
            }

            // If another state has taken over during the wait, the damage still reaches the UI. No
            // animation, sound, effect or shake plays, and no polling starts.
            if (ownerStateMachine.currentState != witchBaseState)
            {
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnWitchBloodDecreaseDir, (object)damage);
            }
            else
            {
                // If a different animation is current, it blends from it. If the same hit is
                // already current, it restarts from frame 0, so a repeated hit is visible.
                if (_animator.GetCurrentAnimatorStateInfo(0).nameHash != hash)
                {
                    _action.CrossFade(hash);
                }
                else
                {
                    _action.Play(hash);
                }

                if (sfxName != string.Empty)
                    SoundManager.PlaySFX(SoundManager.LoadFromGroup(sfxName));

                // The strike sound plays on every hit, in addition to the per-type sound.
                SoundManager.PlaySFX(SoundManager.LoadFromGroup("PrincessStrikeEffect"));

                if (playEffect != null)
                {
                    playEffect(witch.transform.position);
                    playEffect = null;
                }
                NotifyUtil.SendNotifyToUI(UIMessageEnum.OnWitchBloodDecreaseDir, (object)damage);

                if (witch.cameraShake != null)
                {
                    witch.cameraShake.shakeCount = 30;
                    witch.cameraShake.amplitude = 0.035f;
                    witch.cameraShake.Shake();
                }

                // Two frames pass before the first comparison, so the animator has started the new
                // state or transition.
                ScheduledTaskManager.main.WaitForFrame(2).Then(() =>
                {
                    CompareCurrentAnimator();
                });
            }
        });
    }

    /// <summary>
    /// Re-schedules itself every frame until the animator's layer-0 state equals hash. During a
    /// cross-fade the current state is still the old one, so this waits out the blend. It stops if
    /// this state is replaced.
    /// </summary>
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

        if (ownerStateMachine.currentState != witchBaseState)
            return;

        // Normalized time counts loops, so a value above 1 means one full play-through. Exactly 1
        // still waits one more frame.
        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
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

            // finished is set one frame before the sequence advances. The advance is skipped if
            // the state changed in between.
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
        // Polls every frame until the pet's current state reports finished, then advances only if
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
