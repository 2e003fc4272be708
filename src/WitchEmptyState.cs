/*
 * Default state the witch machine starts in: entering cross-fades to idle, and exiting resets the
 * state.
 */
using System;

[Serializable]
public class WitchEmptyState : WitchBaseState {
    public override void OnEnter(object data) {
        _action.IdleCrossFade();
    }

    public override void OnExit() {
        ResetState();
    }

    public WitchEmptyState() {
        this.stateName = WitchStateEnum.EmptyState;
    }
}
