/*
 * Condition kinds whose numbers are set explicitly, not by their order.
 */
using UnityEngine;

public enum ConditionEnum
{
    None,
    /// <summary>
    /// Score is 2 though listed before Moves (1), and DestroyIce follows Collect as 4.
    /// </summary>
    Score = 2,
    Moves = 1,
    Collect = 3,
    DestroyIce,
    Timed,
    Special
}
