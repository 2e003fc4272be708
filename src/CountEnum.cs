/*
 * Count kinds: None is 0, Moves is 1 and Times is 2.
 */
using UnityEngine;

public enum CountEnum
{
    None,
    Moves,
    Times
}
