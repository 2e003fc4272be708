/*
 * Hit reaction state: entering runs a WitchBeHitBehavior, its wait time comes from configuration,
 * and FryingPan is the item type reported to the UI when an Ignored interrupt discards it.
 */
using System;
using UnityEngine;

[Serializable]
public class WitchHitByAttack2State : WitchBaseState {
    public override void OnUpdate() {
    }

    public override void OnEnter(object data) {
        witchBehavior = new WitchBeHitBehavior(this);
        witchBehavior.Behavior();
    }

    public override void OnExit() {
        ResetState();
    }

    public WitchHitByAttack2State() {
        this.time = ConfigContext.Instance.configFiles.WaitTime.Witch_hitByAttake2;
        this.stateName = WitchStateEnum.HitByAttack2;
        itemType = ItemTypeEnum.FryingPan;
    }
}
