/// <summary>
/// Plain holder of float damage values: two attack and two magic values for the princess, and two
/// magic values for the witch.
/// </summary>
public class DamageData
{
    public float Princess_Attack1Damage;
    public float Princess_Attack2Damage;
    public float Princess_Magic1Damage;
    public float Princess_Magic2Damage;

    public float Witch_Magic1Damage;
    public float Witch_Magic2Damage;    
    
}
