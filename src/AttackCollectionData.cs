/*
 * Bumps the princess or witch collection counter on TileGameManager when a collected item type is
 * in that side's list, then pushes the new count to the UI.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attack collection data. 攻击收集数据
/// </summary>
[System.Serializable]
public class AttackCollectionData
{
	public List<ItemTypeEnum> princessElements = new List<ItemTypeEnum>();
	public List<ItemTypeEnum> witchElements = new List<ItemTypeEnum>();

	public void TestCollectResult(ItemTypeEnum type)
	{
		if(princessElements.Contains(type))
		{
			TileGameManager.Instance.princessCollectionCount ++;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnGoodGuyAngerChanged, TileGameManager.Instance.princessCollectionCount);
		}
		// Not an else: a type in both lists raises both counters and sends both notifications.
		if(witchElements.Contains(type))
		{
			TileGameManager.Instance.witchCollectionCount ++;
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnBadGuyAngerChanged, TileGameManager.Instance.witchCollectionCount);
		}
	}
}
