/// <summary>
/// Battle idle state tagged IdleState, with empty start and exit handlers subscribed.
/// </summary>
public class CharacterBattleIdleState : CharacterBaseState{
	public CharacterBattleIdleState(){
		this.stateName = CharacterStateEnum.IdleState;
		this.OnStarted += this.OnStart;
		this.OnExited += this.OnExit;
	}
	
	private void OnStart(){
	}
	private void OnExit(){
	}
}
