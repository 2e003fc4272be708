using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Hands on to the Facebook app (FacebookSignIn): its session, the player's friends who play the game,
/// invites, requests and posts. The friends' game data is on the game server, asked for by their ids.
/// </summary>
public class FacebookSocialPlatform : SocialPlatformBase {
    #region SocialPlatformBase implementation
	public FacebookSocialPlatform()
	{
	}

    public override string GetPlayerId()
    { 
		return userId;
    }

	public override string GetNickName()
	{
		return nickName;
    }
	/// <summary>
	/// The app answers on a later frame, after the caller has armed its timeout.
	/// </summary>
	public override void Login ()
	{
		ScheduledTaskManager.main.WaitForFrame(1).Then(delegate
		{
			userId = FacebookSignIn.LogIn();
			nickName = userId;
			OnUserLogIn();
			OnUserInfoArrive(new SocialPlayerInfo { id = userId, nickName = nickName, profilePictureAddress = FacebookSignIn.PictureAddress(userId) });
		});
    }
	public override void Logout ()
	{
		FacebookSignIn.LogOut();
    }

    public override List<string> GetInGameFriendIds ( int limit = 0 )
    { 
		return FacebookSignIn.Friends();
    }
    public override List<SocialPlayerInfo> GetFriendsInfosByIds(List<string> ids)
    {
		return null;
    }
	public override SocialPlayerInfo GetFriendInfoById(string id)
	{
		if (!FacebookSignIn.Friends().Contains(id))
		{
			return null;
		}
		return new SocialPlayerInfo { id = id, nickName = id, profilePictureAddress = FacebookSignIn.PictureAddress(id) };
    }
	public override List<string> GetInvitableFriendIds()
	{
		return null;
    }
	public override List<SocialPlayerInfo> GetIngameFriendsInfos()
	{
		return null;
    }


	public override void InviteFriends(string title, string message , bool frictionless ,
									   int limit, Action<bool> callback)
    {
		bool sent = FacebookSignIn.Send("invite", "friends", message);
		if (callback != null)
			callback(sent);
    }

	public override void PostScore(int levelId)
	{
    }
	public override void PostScreen(string description = null , Action<bool> callback = null)
	{
		bool sent = FacebookSignIn.Send("post", "feed", description);
		if (callback != null)
			callback(sent);
    }
	public override void GetFriendsProgress(Action<Dictionary<string, int>> callback)
	{
    }
	public override void DoFriendRequest(List<string> selectedFriends, string title, string message , Dictionary<string, string> data , Action<bool> callback )
	{
		bool sent = FacebookSignIn.Send("request", string.Join(",", selectedFriends), message);
		if (callback != null)
			callback(sent);
    }
    #endregion

	public override void CheckIfPageLiked(string pageId, Action<bool> callback)
	{
    }	
	public override void LikePage(string pageId)
	{
	}

	/// <summary>
	/// True while the app keeps a session from an earlier login.
	/// </summary>
	public override void SSOLoginStatusCheck(Action<bool> callback)
	{
		callback(FacebookSignIn.SessionUser != null);
	}

	public override void GetUserProfilePicture(string userID, int width, int height)
	{
		OnUserProfilePictureArrive(userID, FacebookSignIn.PictureAddress(userID));
    }
}
