/// <summary>
/// Victory state: entering calls Victory on the state's action, and exiting resets the state.
/// </summary>
public class WitchVictoryState : WitchBaseState {
    public override void OnUpdate() {
        
    }

    public override void OnEnter(object data) {
        _action.Victory();

    }

    public override void OnExit() {
        ResetState();
    }

    public WitchVictoryState() {
        this.stateName = WitchStateEnum.VictoryState;
    }
}
