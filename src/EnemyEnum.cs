/// <summary>
/// Enemy of a battle level; level data stores it as an int: None 0, Dog 1, Evilness 2.
/// </summary>
public enum EnemyEnum
{
    None,
    Dog,
    Evilness
}
