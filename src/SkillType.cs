/// <summary>
/// Kind of a skill effect, set on each SkillBase in the inspector.
/// </summary>
public enum SkillType
{
    None
}
