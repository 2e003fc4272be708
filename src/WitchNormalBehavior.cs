/*
 * Plays the witch's non-combat gestures: Perf, Annoyed, NoWay and Victory. It does nothing unless
 * its state is current. It picks the animation hash from the state name and restarts or
 * cross-fades into it. It then polls each frame, first until the animator shows that animation and
 * then until it has run past normalized time 1, and advances the sequence.
 */
using UnityEngine;

public class WitchNormalBehavior : WitchBehavior
{

    public WitchNormalBehavior(WitchBaseState _evilnessBaseState) : base(_evilnessBaseState)
    {
    }

    public override void Behavior()
    {
        // A state that was replaced before its behavior ran neither animates nor advances the
        // sequence.
        if (ownerStateMachine.currentState != witchBaseState)
            return;

        string sfxName = string.Empty;

        switch (stateName)
        {
            case WitchStateEnum.PerfState:
                {
                    hash = _action.perfHash;
                }
                break;
            case WitchStateEnum.AnnoyedState:
                {
                    hash = _action.annoyedHash;
                }
                break;
            case WitchStateEnum.NoWayState:
                {
                    hash = _action.noWayHash;
                }
                break;
            case WitchStateEnum.VictoryState:
                {
                    hash = _action.victoryHash;
                }
                break;
            // Any other state name advances the sequence immediately, without animating.
            default:
                ownerStateMachine.GoToNextStateInSequecne();
                return;
        }

        // A matching current animation restarts from frame 0; a different one is cross-faded from.
        if (hash == _animator.GetCurrentAnimatorStateInfo(0).nameHash)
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

        if (ownerStateMachine.currentState != witchBaseState)
            return;

        // Polling continues while normalized time is at most 1. The advance happens on the first
        // frame past one full play-through, with no extra frame of delay and without setting
        // finished.
        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
            {
                AnimationNormalizedTime();
            }); ;
        }
        else
        {
            if (ownerStateMachine.currentState == witchBaseState)
                ownerStateMachine.GoToNextStateInSequecne();
        }
    }
}
