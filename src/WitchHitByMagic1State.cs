/*
 * Hit reaction state: entering runs a WitchBeHitBehavior, its wait time comes from configuration,
 * and Cake is the item type reported to the UI when an Ignored interrupt discards it.
 */
using System;
using UnityEngine;

[Serializable]
public class WitchHitByMagic1State : WitchBaseState {
    public override void OnUpdate() {
    }

    public override void OnEnter(object data) {
        witchBehavior = new WitchBeHitBehavior(this);
        witchBehavior.Behavior();
    }

    public override void OnExit() {
        ResetState();
    }

    public WitchHitByMagic1State() {
        this.stateName = WitchStateEnum.HitByMagic1;

        this.time = ConfigContext.Instance.configFiles.WaitTime.Witch_hitByMagic1;
        itemType = ItemTypeEnum.Cake;
    }
}
