/// <summary>
/// Character state names; None at 0 is the default value.
/// </summary>
public enum CharacterStateEnum
{
    None,
    ExampleState,
    EmptyState,
    IdleState,
    NonBattleIdle,
    AttackState
}
