/*
 * Stacks up to five player markers under playerParent for one level and opens and closes them as a
 * group. AddPlayer instantiates a marker for each new friend id, AddMePlayer puts the given marker
 * at the front, and ResetCurrentPlayersPos restacks the list and recomputes every fromPos and
 * toPos. ClickPlayerHandle toggles the group between shown and hidden. _hasClickedButton blocks
 * further toggles until the tweens finish, and it is cleared together with TileGameManager's
 * hasClickedPlayerButton.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerPosParent : MonoBehaviour {

	public string levelID;
	public Transform playerParent;
	public List<PlayerPosInfo > infoList;
	private bool _isShow;
	private bool _hasClickedButton;
	/// <summary>
	/// The maximum number of markers kept in infoList.
	/// </summary>
	private int _showMax = 5;
	void Awake()
	{
		infoList = new List<PlayerPosInfo>();
	}
	public void AddPlayer(FriendsPosInfo _posInfo)
	{
		// Nothing is added when the list is full or already holds this friend id.
		if(infoList != null && infoList.Count >= _showMax)
			return;
		for(int i = 0; i < infoList.Count; i++)
		{
			if(infoList[i].playerID == _posInfo.friendId)
			{
				return;
			}
		}
		Transform playerPosTran = GameObjectUtil.LoadGameObject("Component/PlayerPosInfo");
		PlayerPosInfo  posInfo = GameObjectUtil.InstantiateObject(playerPosTran).GetComponent<PlayerPosInfo>();
		posInfo.transform.parent = playerParent;
		posInfo.transform.localPosition = Vector3.zero;
		posInfo.transform.localScale = Vector3.one;
		posInfo.transform.localEulerAngles = Vector3.zero;
		posInfo.playerID = _posInfo.friendId;
		posInfo.starCountLabel.text = _posInfo.starCount;
		// Each marker is offset 0.2 per existing entry in y and 0.1 per entry in z, starting from
		// z 0.1. The third marker (Count 2) sits at y 0.4 and z 0.3, with toPos 0.4 + 2.3 = 2.7.
		posInfo.transform.localPosition = new Vector3(posInfo.transform.localPosition.x, posInfo.transform.localPosition.y + 0.2f * infoList.Count,0.1f + 0.1f * infoList.Count);
		posInfo.fromPos = posInfo.transform.localPosition.y;
		posInfo.toPos = posInfo.transform.localPosition.y + 1.15f * infoList.Count;
		infoList.Add(posInfo);
	}
	public void AddMePlayer(PlayerPosInfo _info)
	{
		// When the list is full, the last marker is destroyed first. The given marker is then
		// inserted at index 0 and every marker is restacked.
		if(infoList.Contains(_info))
			return;
		_info.transform.parent = playerParent;
		if(infoList.Count == 0)
		{
			_info.transform.localPosition = Vector3.zero;
			_info.transform.localScale = Vector3.one;
			_info.transform.localEulerAngles = Vector3.zero;
			infoList.Add(_info);
		}
		else
		{
			if(infoList != null && infoList.Count >= _showMax)
			{
				PlayerPosInfo removeInfo = infoList[infoList.Count - 1];
				infoList.RemoveAt(infoList.Count - 1);
				DestroyObject(removeInfo.gameObject);
			}
			List<PlayerPosInfo> playInfoList = new List<PlayerPosInfo>();
			playInfoList.AddRange(infoList);
			infoList.Clear();
			infoList.Add(_info);
			infoList.AddRange(playInfoList);
			ResetCurrentPlayersPos();
		}

	}
	public void RemoveMePlayer(PlayerPosInfo _info)
	{
		if(infoList.Contains(_info))
		{
			infoList.Remove(_info);
			ResetCurrentPlayersPos();
		}
	}
	/// <summary>
	/// Each marker is reset to the origin and raised 0.2 per index. The marker whose id equals
	/// OpenID gets z 0.1*i and the others get 0.1 more; at index 1 that is 0.1 against 0.2. toPos
	/// adds 1.15*i to the marker's resting y.
	/// </summary>
	void ResetCurrentPlayersPos()
	{
		for(int i = 0; i < infoList.Count; i++)
		{
			infoList[i].transform.localPosition = Vector3.zero;
			infoList[i].transform.localScale = Vector3.one;
			infoList[i].transform.localEulerAngles = Vector3.zero;
			if(infoList[i].playerID == ConnectionManager.Instance.OpenID)
				infoList[i].transform.localPosition = new Vector3(infoList[i].transform.localPosition.x, infoList[i].transform.localPosition.y + 0.2f * i,0.1f * i);
			else
				infoList[i].transform.localPosition = new Vector3(infoList[i].transform.localPosition.x, infoList[i].transform.localPosition.y + 0.2f * i,0.1f + 0.1f * i);
			infoList[i].fromPos = infoList[i].transform.localPosition.y;
			infoList[i].toPos = infoList[i].transform.localPosition.y + 1.15f * i;

		}
	}
	void ClickPlayerHandle()
	{
		// Clicks are ignored while a previous toggle is still animating.
		if(!_hasClickedButton)
		{
			_hasClickedButton = true;
			_isShow = !_isShow;
			ShowPlayers(_isShow);
		}
	}
	void ShowPlayers(bool _isShowPlayer)
	{
		// With no markers there is nothing to animate, so the flags are cleared immediately.
		if(infoList == null || infoList.Count <= 0)
		{
			TileGameManager.Instance.hasClickedPlayerButton = false;
			_hasClickedButton = false;
			return;
		}
		if(_isShowPlayer)
		{
			// Opening durations grow with the index, from 0.1s for the first marker to 0.5s for
			// the fifth, so the last marker finishes last and fires the completion.
			for(int i = 0; i < infoList.Count; i++)
			{
				if(i == infoList.Count - 1)
					LeanTween.moveLocalY(infoList[i].gameObject, infoList[i].toPos, 0.1f * (i + 1)).setEase(LeanTweenType.easeInOutCirc).setOnComplete(OnPlayerShowComplete);
				else 
					LeanTween.moveLocalY(infoList[i].gameObject, infoList[i].toPos, 0.1f * (i + 1)).setEase(LeanTweenType.easeInOutCirc);
			}
		}
		else
		{
			// Closing hides every info panel and returns all markers to fromPos in 0.2s. The last
			// marker's tween clears the flags.
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUnShowFriendInfo, null);
			for(int i = 0; i < infoList.Count; i++)
			{
				infoList[i].ShowInfo(false);
				if(i == infoList.Count - 1)
					LeanTween.moveLocalY(infoList[i].gameObject, infoList[i].fromPos, 0.2f).setEase(LeanTweenType.easeInOutCirc).setOnComplete(OnPlayerUnShowComplete);
				else 
					LeanTween.moveLocalY(infoList[i].gameObject, infoList[i].fromPos, 0.2f).setEase(LeanTweenType.easeInOutCirc);
			}
		}
	}
	void OnPlayerShowComplete()
	{
		for(int i = 0; i < infoList.Count; i++)
		{
			infoList[i].ShowInfo(true);
		}
        // The flags are cleared 0.3s after the info panels start their 0.2s slide out.
        ScheduledTaskManager.main.WaitFor(0.3f).Then(() => {
            TileGameManager.Instance.hasClickedPlayerButton = false;
			_hasClickedButton = false;
        });
	}
	void OnPlayerUnShowComplete()
	{
		TileGameManager.Instance.hasClickedPlayerButton = false;
		_hasClickedButton = false;
	}

	public void ResetPlayerPos()
	{
		// After two frames a shown group is toggled closed. Because this goes through
		// ClickPlayerHandle, it is skipped if a toggle is already in progress.
		ScheduledTaskManager.main.WaitForFrame(2).Then(() => {
			if(_isShow)
				ClickPlayerHandle();
		});
	}
    public void ClearFriend(PlayerPosInfo _myPosInfo)
    {
        // Destroys every marker except the given one and then empties the list. The kept marker's
        // object stays in the scene but is no longer tracked.
        if (infoList == null || infoList.Count <= 0)
            return;
        PlayerPosInfo _removeInfo = null;
        for(int i = 0; i<infoList.Count ; i++)
        {
            if(_myPosInfo == infoList[i])
                _removeInfo = _myPosInfo;
            else
            {
                DestroyObject(infoList[i].gameObject);
            }
        }
        if(_removeInfo != null && infoList.Contains(_removeInfo))
            infoList.Remove(_removeInfo);
        infoList.Clear();
    }
}
