/// <summary>
/// Tuning tables held by ConfigContext: score and attack points, character damage and the waits
/// after hit animations.
/// </summary>
public class ConfigFiles
{
    public ScoreData scorePoint = new ScoreData();
    public DamageData Damage = new DamageData();
    public TimeData WaitTime = new TimeData();
}
