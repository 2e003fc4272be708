/*
 * Shows one incoming social message with yes and no buttons and carries out the player's answer.
 * SetMessage reads the sender id, the request id and a "Type:Item" data string, which choose the
 * localized message text and button labels. YesHandle either accepts a sent gift, by deleting the
 * request and then granting a life or key, or answers a request, by sending the item back and then
 * deleting the original request. NoHandle only removes the message. Both handlers hide the
 * children, move the object under the panel and reposition the grid a frame later, while isConnect
 * locks the button colliders during pending calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageComponent : GameBaseComponent
{
    public MessagePanel mPanel;
    public TextMeshProController tipsLabel;
    public Transform yesButton;
    public Transform noButton;
    public UILabel yes;
    public UILabel no;
    public UILabel msg;
    public UITexture pic;
    /// <summary>
    /// Write-only. True enables both buttons and false disables both, through the base class's
    /// WidgetEnable.
    /// </summary>
    public bool IsHelp{
        set
        {
            if(value)
            {
                WidgetEnable(yesButton,true);
                WidgetEnable(noButton,true);
            }
            else
            {
                WidgetEnable(yesButton,false);
                WidgetEnable(noButton,false);
            }
        }

    }

    private string messageType;
    private string item;
    private string id;
    private string userId;
    private string infoId;
    private bool _isConnect;
    /// <summary>
    /// True disables both button colliders so that no further clicks register. False turns the
    /// colliders back on.
    /// </summary>
    bool isConnect
    {
        get
        {
			return _isConnect;
        }
        set
        {
			_isConnect = value;
            if(!value)
            {
                yesButton.GetComponent<Collider>().enabled = true;
                noButton.GetComponent<Collider>().enabled = true;
            }
            else
            {
                yesButton.GetComponent<Collider>().enabled = false;
                noButton.GetComponent<Collider>().enabled = false;
            }
        }
    }
    protected override void Awake() {
        base.Awake();
        // The handlers are attached once in Awake, so yesButton and noButton must already be
        // assigned by then.
        UIEventListener.Get (yesButton.gameObject.gameObject).onClick += YesHandle;
        UIEventListener.Get (noButton.gameObject.gameObject).onClick += NoHandle;
    }
    
    void YesHandle (GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        isConnect = true;
        // The message is hidden straight away and re-parented under the panel before any server
        // reply arrives.
        foreach(Transform child in transform)
            child.gameObject.SetActive(false);
        transform.parent = mPanel.transform;
        // The reposition is deferred one frame so the grid lays out after the hierarchy change.
        ScheduledTaskManager.main.WaitForFrame(1).Then(()=>{
            mPanel._messGrid.Reposition();
        });
        // messageType is set only by SetMessage. If SetMessage did not recognize the data, neither
        // branch runs and the message just stays hidden.
        if(messageType == "Send")
        {
            List<string> idList = new List<string >();
            idList.Add(infoId);
            // Deletes the request by infoId. On success a "Life" grants one energy and refreshes
            // the lives label, and a "Key" adds one key; either one then removes the message. Any
            // other item grants nothing and is not removed.
            ConnectionCenter.GetInstance().DeleteAppRequest( idList,5,10 ,(bool isSuccess) =>
            {
				if(isSuccess)
				{
					switch(item)
					{
						case "Life":
							GameManager.Instance().EnergySystem.AddEnergy(1);
							NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateLivesLabel, null);
							DeleteMessage();
							break;
						case "Key":
							TileGameManager.Instance.RefreshKeyCount(1);
							DeleteMessage();
							break;
					}
				}
				else
					isConnect = true;
			});
        }
        else if(messageType == "Request")
        {
            List<string> userIdList = new List<string >();
            userIdList.Add(userId);
            // The reply is an app request of type "Send" whose data maps "Send" to the same item
            // that was asked for.
            Dictionary<string, string > dic = new Dictionary<string, string>();
            dic.Add("Send",item);
            // Deleting the original request only happens after the send succeeds, and the message
            // is removed only if that delete also succeeds. A failure at either step sets
            // isConnect to false, which re-enables the buttons.
            ConnectionCenter.GetInstance().SendAppRequest( userIdList ,"Send",dic ,5,10,(bool isSuccess) =>
            {
                Debug.Log("SendHandle : " + isSuccess);
                if(isSuccess)
                {
                    List<string> idList = new List<string >();
                    idList.Add(infoId);
                    ConnectionCenter.GetInstance().DeleteAppRequest( idList,5,10 ,(bool _isSuccess) =>
                    {
                        if(_isSuccess)
                        {
                            DeleteMessage();
                        }
                        else
                            isConnect = false;
                    });
                }
                else
                    isConnect = false;

            });
        }

    }

    void NoHandle (GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        foreach(Transform child in transform)
            child.gameObject.SetActive(false);
        transform.parent = mPanel.transform;
        ScheduledTaskManager.main.WaitForFrame(1).Then(()=>{
            mPanel._messGrid.Reposition();
        });
		// Declining makes no server call; the message is simply removed.
		isConnect = true;
        DeleteMessage();
    }

    void DeleteMessage()
    {
        // The panel owns the list of messages, so removal goes through it.
        mPanel.DeleteMessage(this);
    }

    /// <summary>
    /// Expects the keys "player_id", "id" and "data". Any missing key leaves the matching field
    /// unchanged.
    /// </summary>
    public void SetMessage(Dictionary<string,object> data)
    {
        object v;
        if( data.TryGetValue( "player_id", out v ) )
        {
            userId = v as string;
        }
        if( data.TryGetValue( "id", out v ) )
            infoId = v as string;
        string mess = string.Empty;
        if( data.TryGetValue( "data", out v ))
        {
            string errData = v as string;
            // For example, "Request:Key" splits into "Request" and "Key", and item becomes "Key".
            // The data must contain a colon, otherwise index 1 does not exist.
            string[] processData = errData.Split(new char[]{':'});
            item = processData[1];
            // Requests choose Agree/Disagree labels for lives and Help/Refuse labels for keys.
            // Sends set messageType only when the item is Life or Key.
            if(processData[0] == "Request")
            {
                messageType = "Request";
                if(processData[1] == "Life")
                {
                    mess = "MessagePanel.Label.Request";
                    yes.text = Language.Get("MessagePanel.Label.Agree");
                    no.text = Language.Get("MessagePanel.Label.Disagree");
                }
                if(processData[1] == "Key")
                {
                    mess = "MessagePanel.Label.RequestKey";
                    yes.text = Language.Get("MessagePanel.Label.Help");
					no.text = Language.Get("MessagePanel.Label.Refuse");
                }
            }
            else if(processData[0] == "Send")
            {
                if(processData[1] == "Life")
                { 
                    mess ="MessagePanel.Label.Send";
                    messageType = "Send";
                    yes.text = Language.Get("MessagePanel.Label.Accept");
                    no.text = Language.Get("MessagePanel.Label.Reject");
                }
                else if(processData[1] == "Key")
                {
                    mess = "MessagePanel.Label.SendKey";
                    messageType = "Send";
                    yes.text = Language.Get("MessagePanel.Label.Accept");
                    no.text = Language.Get("MessagePanel.Label.Reject");
                }
            }
        }
        // A known friend's nickname prefixes the localized text, and their profile picture is
        // loaded asynchronously; an unknown sender is shown as "Someone".
        SocialPlayerInfo info = SocialPlatformManager.GetInstance().GetFriendInfoById( userId );
        if(info != null)
        {
            string name = info.nickName;
            msg.text = name + " " + Language.Get(mess);
            Debug.Log("msg text : " + msg.text);
            ConnectionCenter.GetInstance().GetPicByAddress(info.profilePictureAddress, 5,10 , (Texture2D _playerPicture) => {
                // The picture is applied only if both it and the pic widget exist when the
                // callback runs.
                if (_playerPicture != null && pic != null)
                {
                    pic.mainTexture = _playerPicture;
                }
            });
        }
        else
        {
            string name = "Someone";
            msg.text = name + " " + Language.Get(mess);
            Debug.Log("msg text : " + msg.text);
        }
    }
}
