/*
 * Fight state: entering builds a WitchFightBehavior around this state and runs it, exiting resets
 * the state, and per-frame updates do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class WitchMagic2State : WitchBaseState {
    private int hash;

    public override void OnUpdate() {
    }

    public override void OnEnter(object data) {
        witchBehavior = new WitchFightBehavior(this);
        witchBehavior.Behavior();
    }

    public override void OnExit() {
        ResetState();
    }

    public  WitchMagic2State() {
        this.stateName = WitchStateEnum.Magic2State;
    }
}
