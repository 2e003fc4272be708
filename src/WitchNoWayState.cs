/*
 * State whose entry builds a WitchNormalBehavior around itself and runs it; exiting resets the
 * state and per-frame updates do nothing.
 */
using System;

[Serializable]
public class WitchNoWayState : WitchBaseState {

    public override void OnUpdate() {
    }

    public override void OnEnter(object data) {
        witchBehavior = new WitchNormalBehavior(this);
        witchBehavior.Behavior();
    }

    public override void OnExit() {
        ResetState();
    }

    public  WitchNoWayState() {
        this.stateName = WitchStateEnum.NoWayState;
    }
}
