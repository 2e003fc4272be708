/*
 * Holds six public float timings for witch and princess hit reactions, with no behavior of its
 * own.
 */
using UnityEngine;

public class TimeData
{
    /// <summary>
    /// 动作之后的间隔
    /// </summary>
    public float Witch_hitByAttake1;
    public float Witch_hitByAttake2;
    public float Witch_hitByMagic1;
    public float Witch_hitByMagic2;
    public float Princess_hit1;
    public float Princess_hit2;
}
