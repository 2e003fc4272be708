/*
 * Represents one friend entry in a request list, with a checkbox that toggles when the entry is
 * clicked, and loads that friend's profile picture. Every picture path, whether it succeeds or
 * fails, ends by calling father.SetNextComponent so the parent panel can move on. SetRequestInfo
 * makes that call right after starting the download rather than in the download callback. OnEnd
 * removes both picture event handlers.
 */
using UnityEngine;
using System;

public class AskRequestComponent : GameBaseComponent
{
	public TextMeshProController _tipsLabel;
    public UITexture _playerTexture;
    public UISprite _checkSprite;
    public Transform _checkButton;
    public UILabel name;
    public AskRequestPanel father;
    public String id;
    bool _isChecked = false;
    /// <summary>
    /// The check sprite's visibility mirrors the checked state, so this setter needs _checkSprite
    /// assigned.
    /// </summary>
    public bool IsChecked{
        get
        {
            return _isChecked;
        }
        set
        {
            _isChecked = value;
            if(_isChecked)
            {
                _checkSprite.enabled = true;
            }else
            {
                _checkSprite.enabled = false;
            }
        }
    }
    protected override void Awake()
    {
        base.Awake();
        if(_checkSprite != null)
        {
            IsChecked = false;
        }
        // The click listener is on this component's own object, so a click anywhere on the entry
        // toggles the check.
        UIEventListener.Get(_transform.gameObject).onClick += CheckHandle;
    }
    void CheckHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        IsChecked = !IsChecked;
    }
    public void SetRequestInfo()
    {
        // Detaches OnGetPic so the profile-picture event does not also reach this entry.
        SocialPlatformManager.GetInstance().OnUserProfilePictureArrived -= OnGetPic;
        SocialPlayerInfo _info = SocialPlatformManager.GetInstance().GetFriendInfoById(id);
        if(_info != null)
        {
            // The texture is applied only when both the target and the downloaded texture exist,
            // so a failed download leaves the previous image.
            ConnectionCenter.GetInstance().GetPicByAddress(_info.profilePictureAddress,5,10,delegate(Texture2D obj) {
                if(_playerTexture != null && obj != null)
                {
                    _playerTexture.mainTexture = obj;
                } 
            } );
        }
        father.SetNextComponent();
    }
    void OnGetPic(string userId, string url)
    {
        Debug.Log("Pic Url   : " + url + "User Id : " + userId );
         ConnectionCenter.GetInstance().GetPicByAddress(url,5,10,delegate(Texture2D obj) {
                if(_playerTexture != null && obj != null)
                {
                    _playerTexture.mainTexture = obj;
                } 
                father.SetNextComponent();
                return;
         } );
    }
    void OnFailedGetPic(string userId, string err)
    {
        father.SetNextComponent();
    }
    public void OnEnd()
    {
        SocialPlatformManager.GetInstance().OnUserProfilePictureArrived -= OnGetPic;
        SocialPlatformManager.GetInstance().OnFailedToGetUserProfilePicture -= OnFailedGetPic;
    }
}
