/*
 * Holds a string id on a game component, with no other behaviour.
 */
using UnityEngine;

public class LevelGiftComponent : GameBaseComponent 
{
	public string id;
}
