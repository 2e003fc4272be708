/*
 * Groups an id string, a Vector3 position and a UILabel into one record.
 */
using UnityEngine;

public class FriendMapInfo
{
	public string friendId;
	public Vector3 infoPos;
	public UILabel mapLabel;
}
