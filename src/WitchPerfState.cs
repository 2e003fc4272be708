/// <summary>
/// Witch state whose entry builds a WitchNormalBehavior around itself and runs it; exiting resets
/// the state.
/// </summary>
public class WitchPerfState : WitchBaseState {

    public override void OnUpdate() {
    }

    public override void OnEnter(object data) {
        witchBehavior = new WitchNormalBehavior(this);
        witchBehavior.Behavior();
    }

    public override void OnExit() {
        ResetState();
    }

    public WitchPerfState() {
        this.stateName = WitchStateEnum.PerfState;
    }
}
