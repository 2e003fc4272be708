/*
 * Represents one player marker on the map, holding the friend's id, picture, star count and the
 * from and to Y positions that the parent animates it between. ShowInfo slides the info panel out
 * or back in with LeanTween. When the slide out finishes, it sends the friend's id and the world
 * position of the name to the UI.
 */
using UnityEngine;

public class PlayerPosInfo : MonoBehaviour {

	private Texture2D _playerPicture;
	public string playerID;
	public tk2dSpriteFromTexture playerPic;
	public Transform infoTran;
	public Transform nameTran;
	public tk2dTextMesh starCountLabel;
	public float fromPos;
	public float toPos;
	public Texture2D PlayerPicture
	{
		set
		{
			// A null texture keeps the current picture.
			if (value != null)
            {
				playerPic.texture = value;
				playerPic.UpdateMe();
			}
		}	
	}

    public bool SetPictureShow
    {
        set
        {
            playerPic.gameObject.SetActive(value);
        }
    }
    
	public void ShowInfo(bool _isShow)
	{
		if(infoTran == null)
			return;
		if(_isShow)
			LeanTween.moveLocalX(infoTran.gameObject, 1.13f, 0.2f).setEase(LeanTweenType.easeInOutCirc).setOnComplete(OnShowComplete);
		else
			LeanTween.moveLocalX(infoTran.gameObject, 0, 0.2f).setEase(LeanTweenType.easeInOutCirc);
	}

	void OnShowComplete()
	{
		FriendMapInfo mapInfo = new FriendMapInfo();
		mapInfo.friendId = playerID;
		mapInfo.infoPos = nameTran.transform.position;
		NotifyUtil.SendNotifyToUI(UIMessageEnum.OnShowFriendInfo, mapInfo);
	}
}
