/// <summary>
/// Witch state whose entry builds a WitchNormalBehavior around itself and runs it; exiting resets
/// the state.
/// </summary>
public class WitchAnnoyedState : WitchBaseState {

    public override void OnUpdate() {
    }

    public override void OnEnter(object data) {
        witchBehavior = new WitchNormalBehavior(this);
        witchBehavior.Behavior();
    }

    public override void OnExit() {
        ResetState();
    }

    public  WitchAnnoyedState() {
        this.stateName = WitchStateEnum.AnnoyedState;
    }
}
