using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Every query here returns null and every action does nothing, so callers must handle null lists
/// and ids.
/// </summary>
public class FacebookSocialPlatform : SocialPlatformBase {
    #region SocialPlatformBase implementation
	public FacebookSocialPlatform()
	{
	}

    public override string GetPlayerId()
    { 
		return null;
    }

	public override string GetNickName()
	{
		return null;
    }
	public override void Login ()
	{
    }
	public override void Logout ()
	{
    }

    public override List<string> GetInGameFriendIds ( int limit = 0 )
    { 
		return null;
    }
    public override List<SocialPlayerInfo> GetFriendsInfosByIds(List<string> ids)
    {
		return null;
    }
	public override SocialPlayerInfo GetFriendInfoById(string id)
	{
		return null;
    }
	public override List<string> GetInvitableFriendIds()
	{
		return null;
    }
	public override List<SocialPlayerInfo> GetIngameFriendsInfos()
	{
		return null;
    }


	/// <summary>
	/// The callback is never invoked, so code waiting on it gets no result.
	/// </summary>
	public override void InviteFriends(string title, string message , bool frictionless ,
									   int limit, Action<bool> callback)
    {
    }

	public override void PostScore(int levelId)
	{
    }
	public override void PostScreen(string description = null , Action<bool> callback = null)
	{
    }
	public override void GetFriendsProgress(Action<Dictionary<string, int>> callback)
	{
    }
	public override void DoFriendRequest(List<string> selectedFriends, string title, string message , Dictionary<string, string> data , Action<bool> callback )
	{
    }
    #endregion

	public override void CheckIfPageLiked(string pageId, Action<bool> callback)
	{
    }	
	public override void LikePage(string pageId)
	{
	}

	/// <summary>
	/// The callback is never invoked here either, so a login check through this platform never
	/// completes.
	/// </summary>
	public override void SSOLoginStatusCheck(Action<bool> callback)
	{
	}

	public override void GetUserProfilePicture(string userID, int width, int height)
	{
    }
}
