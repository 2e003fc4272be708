/*
 * Lose state: entering calls Lose on the state's action, exiting resets the state, and nothing
 * happens per frame.
 */
using System;

[Serializable]
public class WitchLoseState : WitchBaseState {
    private static ScheduledTaskManagerDelegate st;

    public override void OnUpdate() {
    }

    public override void OnEnter(object data) {
        _action.Lose();

        ScheduledTaskManager.main.WaitFor(0.7f).Then(()=>
        {
            
        });
    }

    public override void OnExit() {
        ResetState();
    }

    public WitchLoseState() {
        this.stateName = WitchStateEnum.LoseState;
    }

}
