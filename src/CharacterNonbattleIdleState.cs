/// <summary>
/// Non-battle idle state tagged NonBattleIdle, with empty start and exit handlers subscribed.
/// </summary>
public class CharacterNonbattleIdleState : CharacterBaseState {
	public CharacterNonbattleIdleState(){
		this.stateName = CharacterStateEnum.NonBattleIdle;
		this.OnStarted += this.OnStart;
		this.OnExited += this.OnExit;
	}
	
	private void OnStart(){
	}
	
	private void OnExit(){
	}
}
