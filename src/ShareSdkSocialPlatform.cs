/*
 * Both share paths first call init, which registers Sina Weibo and three WeChat platforms with
 * ShareSDK once per instance. They then open the ShareSDK menu with a result delegate that chains
 * ShareResultHandler, which only logs, and AnswerTo, which reports success to the caller.
 * PostScreen captures the screen to a file, and PostScreenshot checks once per frame until that
 * file exists before Share attaches it. LogInWithPublishPermissions raises the base class's
 * permission event without any login step.
 */
using ShareSdkMiniJson;
using cn.sharesdk.unity3d;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Shares a captured high-score screenshot, and invites, through the ShareSDK share menu; the
/// other social features throw NotImplementedException.
/// </summary>
public class ShareSdkSocialPlatform : SocialPlatformBase
{
	/// <summary>
	/// Set once by init and never reset, so platform config is applied only on the first share from
	/// this instance.
	/// </summary>
	private bool isInit = false;
	#region implement base class
	public ShareSdkSocialPlatform()
	{

	}
	public void init()
	{
				if (!isInit)
				{
						Hashtable facebookConfig = new Hashtable();
						// Sina Weibo takes an app key, secret and redirect URI; the single WeChat
						// table is reused for chat, moments and favorites.
						facebookConfig.Add("app_key", "YOUR_SINA_WEIBO_APP_KEY");
						facebookConfig.Add("app_secret", "YOUR_SINA_WEIBO_APP_SECRET");
						facebookConfig.Add("redirect_uri", "http://www.sharesdk.cn");
						ShareSDK.setPlatformConfig(PlatformType.SinaWeibo,facebookConfig);

						Hashtable wechatConfig = new Hashtable();
						wechatConfig.Add("app_key", "YOUR_WECHAT_APP_ID");
						wechatConfig.Add("app_secret", "YOUR_WECHAT_APP_SECRET");
						ShareSDK.setPlatformConfig(PlatformType.WeChat, wechatConfig);
						ShareSDK.setPlatformConfig(PlatformType.WeChatMoments, wechatConfig);
						ShareSDK.setPlatformConfig(PlatformType.WeChatFavorites, wechatConfig);
						isInit = true;
				}
	}
	#region implement abstract methods
	public override string GetPlayerId()
	{
		throw new System.NotImplementedException();
	}

	public override string GetNickName()
	{
		throw new System.NotImplementedException();
	}

	public override void Login()
	{
		throw new System.NotImplementedException();
	}

	public override void LogInWithPublishPermissions()
	{
		// No login is attempted; listeners of OnUserLogedInWithPublishPermissions are notified
		// synchronously.
		OnUserLogInWithPublishPermissions();
	}

	public override void Logout()
	{
		throw new System.NotImplementedException();
	}

	public override List<string> GetInGameFriendIds(int limit = 0)
	{
		throw new System.NotImplementedException();
	}

	public override List<SocialPlayerInfo> GetFriendsInfosByIds(List<string> ids)
	{
		throw new System.NotImplementedException();
	}

	public override SocialPlayerInfo GetFriendInfoById(string id)
	{
		throw new System.NotImplementedException();
	}

	public override List<string> GetInvitableFriendIds()
	{
		throw new System.NotImplementedException();
	}

	public override List<SocialPlayerInfo> GetIngameFriendsInfos()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Invites through the share menu: the title and message, no screenshot.
	/// </summary>
	public override void InviteFriends(string title, string message, bool frictionless, int limit, System.Action<bool> callback)
	{
				init();
				Hashtable content = new Hashtable();
				content["title"] = title;
				content["content"] = message;
				// ShareResultHandler runs first and the callback from AnswerTo runs second,
				// because delegates combined with += are invoked in order.
				ShareResultEvent response = new cn.sharesdk.unity3d.ShareResultEvent(ShareResultHandler);
				response += AnswerTo(callback);
				ShareSDK.showShareMenu(null, content, 100, 100, cn.sharesdk.unity3d.MenuArrowDirection.Up, response);
	}

	public override void PostScore(int levelId)
	{
		throw new System.NotImplementedException();
	}

	public override void PostScreen(string description = null, System.Action<bool> callback = null)
	{
				init();
				// PostScreenshot polls for this name under persistentDataPath and Share hardcodes
				// the same path, so renaming it here alone would leave Share pointing at a
				// different or stale file.
				string screenShotName = "HighScore.png";
				// The capture finishes after the current frame, so the file of an earlier share is
				// removed first: PostScreenshot waits until the new one is on disk.
				File.Delete(Application.persistentDataPath + "/" + screenShotName);
				Application.CaptureScreenshot(screenShotName);
				PostScreenshot(screenShotName,description,callback);
	}

	private void PostScreenshot(string screenshot, string description = null, System.Action<bool> callback = null )
	{
				FileInfo file = new FileInfo(Application.persistentDataPath + "/" + screenshot);
				// A FileInfo is never null once constructed, so the existence check decides; each
				// retry re-enters this method one frame later with the same description and
				// callback.
				if (file == null || !file.Exists)
				{
						ScheduledTaskManager.main.WaitForFrame(1).Then(delegate
						{
								PostScreenshot(screenshot,description,callback);
						});
				}
				else
				{
						Share(description,callback);
				}
	}

	private void Share(string description = null, System.Action<bool> callback = null)
	{
				Hashtable content = new Hashtable();
				content["content"] = description;
		string imagepath = Application.persistentDataPath+"/HighScore.png";
				content["image"] = imagepath;
				content["title"] = "Highscore";
				content["description"] = string.Empty;
				content["url"] = string.Empty;
				content["type"] = System.Convert.ToString(1);
				content["siteUrl"] = string.Empty;
				content["site"] = "Gems Smash";
				content["disableSSOWhenAuthorize"] = false;
				content["shareTheme"] = "classic";
				ShareResultEvent response = new cn.sharesdk.unity3d.ShareResultEvent(ShareResultHandler);
				response += AnswerTo(callback);
				// The menu is anchored at (100, 100) with an upward arrow; the share outcome goes
				// to ShareResultHandler, then to the callback.
				ShareSDK.showShareMenu(null, content, 100, 100, cn.sharesdk.unity3d.MenuArrowDirection.Up, response);
	}

	/// <summary>
	/// Hands the share outcome on to the caller's callback: true only on Success.
	/// </summary>
	ShareResultEvent AnswerTo(System.Action<bool> callback)
	{
		// The returned delegate ignores platform, share info, error and the end flag; Fail and
		// Cancel both map to false, and a null callback makes it do nothing.
		return delegate(cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable shareInfo, Hashtable error, bool end)
		{
			if (callback != null)
			{
				callback(state == cn.sharesdk.unity3d.ResponseState.Success);
			}
		};
	}

	void ShareResultHandler(cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable shareInfo, Hashtable error, bool end)
	{
		// Logging only: Success prints the share info as JSON, Fail prints the error_code and
		// error_msg entries, Cancel prints a notice, and any other state is ignored.
		if (state == cn.sharesdk.unity3d.ResponseState.Success)
		{

			Debug.Log("share result :");
			Debug.Log(MiniJSON.jsonEncode(shareInfo));
		}
		else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
		{

						Debug.Log("fail! error code = "+error["error_code"]+ "; error msg = "+error["error_msg"]);
		}
		else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
		{

			Debug.Log("cancel !");
		}
	}

	public override void GetFriendsProgress(System.Action<Dictionary<string, int>> callback)
	{
		throw new System.NotImplementedException();
	}

	public override void DoFriendRequest(List<string> selectedFriends, string title, string message, Dictionary<string, string> data, System.Action<bool> callback)
	{
		throw new System.NotImplementedException();
	}

	public override void CheckIfPageLiked(string pageId, System.Action<bool> callback)
	{
		throw new System.NotImplementedException();
	}

	public override void LikePage(string pageId)
	{
		throw new System.NotImplementedException();
	}

	public override void SSOLoginStatusCheck(System.Action<bool> callback)
	{
		throw new System.NotImplementedException();
	}

	public override void GetUserProfilePicture(string userID, int width, int height)
	{
		throw new System.NotImplementedException();
	}
	#endregion
	#endregion
}
