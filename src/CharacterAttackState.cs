/// <summary>
/// Attack state. Its constructor subscribes start and exit handlers that do nothing.
/// </summary>
public class CharacterAttackState : CharacterBaseState{
	public CharacterAttackState(){
		this.stateName = CharacterStateEnum.AttackState;
		this.OnStarted += this.OnStart;
		this.OnExited += this.OnExit;
	}
	
	private void OnStart(){
	}
	private void OnExit(){
	}
}
