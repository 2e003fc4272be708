/*
 * Holds a level id and a flag for adding a life; it has no behavior.
 */
using UnityEngine;

public class StartGameDate
{
    public string levelId;//level
    public bool addLife;
}
