using UnityEngine;
using System ;
using System.Collections.Generic;
/**
 * This is the base class of all the other classes which handles social media operations.
 * */
public abstract class SocialPlatformBase {
	/// <summary>
	/// Occurs when user logged in event.
	/// </summary>
	public event Action OnUserLoggedIn;
	/// <summary>
	/// Nothing in this class reads or sets this flag; subclasses own it.
	/// </summary>
	public bool isInGameFriendIdsCached = false;
	/// <summary>
	/// Occurs when user failed to log in event.
	/// </summary>
	public event Action<string> OnUserFailedToLogIn;
	
	/// <summary>
	/// Raised through OnUserLogInWithPublishPermissions.
	/// </summary>
	public event Action OnUserLogedInWithPublishPermissions;
	
	/// <summary>
	/// Occurs when user failed to loged in with publish permissions event.
	/// </summary>
	public event Action<string> OnUserFailedToLogedInWithPublishPermissions;
	
	/// <summary>
	/// Occurs when user info arrived event.
	/// </summary>
	public event Action<SocialPlayerInfo> OnUserInfoArrived;
	
	/// <summary>
	/// Occurs when failed to get user info event.
	/// </summary>
	public event Action<string> OnFailedToGetUserInfo;
	
	/// <summary>
	/// Occurs when friend request feedback event.
	/// </summary>
	public event Action<AppRequestData> OnFriendRequestFeedback;
	
	/// <summary>
	/// Occurs when score data update event;
	/// </summary>
	public event Action<List<SocialPlayerInfo>> OnScoreDataUpdate;
	
	/// <summary>
	/// Occurs when app request received event.
	/// </summary>
	public event Action<AppRequestData> OnAppRequestReceived;

	/// <summary>
	/// Occurs when user profile picture arrived.
	/// </summary>
	public event Action<string,string> OnUserProfilePictureArrived;

	/// <summary>
	/// Occurs when failed to get user profile picture.
	/// </summary>
	public event Action<string,string> OnFailedToGetUserProfilePicture;

	/// <summary>
	/// No delegator method below raises this event, and a C# event can only be invoked inside the
	/// class that declares it, so subclasses cannot raise it.
	/// </summary>
	public event Action<bool> OnUserFriendsInfoArrived;
	/// <summary>
	/// Per-user state for subclasses; empty rather than null until a login fills it.
	/// </summary>
	protected string userId = string.Empty;
	protected string nickName = string.Empty;
	protected bool _canPost = false;
	#region virutal methods
	/// <summary>
	/// Does nothing by default; overrides report the result through the publish-permission
	/// delegators.
	/// </summary>
	public virtual void LogInWithPublishPermissions(){
		
	}
	#endregion
	#region abstract methods
	/// <summary>
	/// Gets the player identifier. Be it facebook or some other id.
	/// </summary>
	/// <returns>The player identifier.</returns>
	public abstract string GetPlayerId();
	
	/// <summary>
	/// Gets the name of the player.
	/// </summary>
	/// <returns>The player's nick name.</returns>
	public abstract string GetNickName();
	
	/// <summary>
	/// Login this social network.
	/// </summary>
	public abstract void Login();
	
	/// <summary>
	/// Logout this social network.
	/// </summary>
	public abstract void Logout();
	
	/// <summary>
	/// Gets the in game friend ids. Which plays the game and have a facebook account.
	/// </summary>
	/// <returns>The in game friend ids.</returns>
	public abstract List<string> GetInGameFriendIds( int limit = 0 );
	
	/// <summary>
	/// Gets the friends infos by ids.
	/// </summary>
	/// <returns>The friends infos by ids.</returns>
	/// <param name="ids">Ids.</param>
	public abstract List<SocialPlayerInfo> GetFriendsInfosByIds( List<string> ids );
	
	/// <summary>
	/// Gets the info a user.
	/// </summary>
	/// <returns>The user info.</returns>
	/// <param name="id">Identifier.</param>
	public abstract SocialPlayerInfo GetFriendInfoById( string id );
	
	/// <summary>
	/// Gets the invitable friends to app that is not playing the game yet.
	/// </summary>
	/// <returns>The invitable friend ids.</returns>
	public abstract List<string> GetInvitableFriendIds();
	
	/// <summary>
	/// Gets the info of other friends playing the game.
	/// </summary>
	/// <returns>The ingame friends infos.</returns>
	public abstract List<SocialPlayerInfo> GetIngameFriendsInfos();
	
	/// <summary>
	/// The callback receives whether the invite went through.
	/// </summary>
	public abstract void InviteFriends( string title, string message, bool frictionless, int limit, Action<bool> callback);
	
	public abstract void PostScore(int levelId);
	
	/// <summary>
	/// Both arguments are optional and may be left null.
	/// </summary>
	public abstract void PostScreen( string description = null, Action<bool> callback = null );
	
	public abstract void GetFriendsProgress( Action<Dictionary<string, int> > callback );
	
	public abstract void DoFriendRequest ( List<string> selectedFriends, string title, string message, Dictionary<string, string> data, Action<bool> callback );
	
	public abstract void CheckIfPageLiked( string pageId, Action<bool> callback );
	
	public abstract void LikePage( string pageId );
	
	public abstract void SSOLoginStatusCheck( Action<bool> callback );
	
	public abstract void GetUserProfilePicture( string userID, int width, int height );
	
	#endregion
	#region Protected delegator methods
	/// <summary>
	/// Subclasses must raise events through these methods, since an event declared here cannot be
	/// invoked from a derived class. Each one checks for null because invoking an event that has no
	/// subscribers throws NullReferenceException.
	/// </summary>
	protected void OnRequestFeedback ( AppRequestData res){
		if ( OnFriendRequestFeedback != null )
			OnFriendRequestFeedback( res );
	}
	
	protected void OnScoreDataUpdated ( List<SocialPlayerInfo> info )
	{
		if ( OnScoreDataUpdate != null )
			OnScoreDataUpdate( info );
	}
	
	protected void OnUserLogIn ( )
	{
		if ( OnUserLoggedIn != null )
			OnUserLoggedIn();
	}
	
	protected void OnFailedUserLgoin ( string err )
	{
		if ( OnUserFailedToLogIn != null )
			OnUserFailedToLogIn ( err );
	}
	
	/// <summary>
	/// Reached from LogInWithPublishPermissions overrides, such as the ShareSDK one.
	/// </summary>
	protected void OnUserLogInWithPublishPermissions (  )
	{
		if ( OnUserLogedInWithPublishPermissions != null )
			OnUserLogedInWithPublishPermissions();
	}
	
	protected void OnUserFailedToLogInWithPublishPermissions( string e )
	{
		if ( OnUserFailedToLogedInWithPublishPermissions != null )
			OnUserFailedToLogedInWithPublishPermissions( e );
	}
	
	protected void OnUserInfoArrive ( SocialPlayerInfo info )
	{
		if ( OnUserInfoArrived != null )
			OnUserInfoArrived( info );
	}
	
	protected void OnUserInfoFailedArrive ( string err )
	{
		if ( OnFailedToGetUserInfo != null )
			OnFailedToGetUserInfo( err );
	}
	
	protected void OnAppRequestReceive( AppRequestData data )
	{
		if ( OnAppRequestReceived != null )
			OnAppRequestReceived( data );
	}

	protected void OnUserProfilePictureArrive(string userId,string Url)
	{
		if ( OnUserProfilePictureArrived != null )
			OnUserProfilePictureArrived( userId, Url );
	}

	protected void OnFailToGetUserProfilePicture(string userId, string err)
	{
		if( OnFailedToGetUserProfilePicture != null )
			OnFailedToGetUserProfilePicture ( userId, err );
	}
	#endregion
}
