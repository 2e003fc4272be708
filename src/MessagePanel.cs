/*
 * Lists friend messages passed in from a map panel as a grid of message components, and returns to
 * the map when closed. Open stores the MapPanel from the window info and builds one component per
 * message. Each component gets this panel back, so it can call DeleteMessage to remove itself.
 * Close destroys what is left in the list and then calls GetMapMail on the map panel, so Open must
 * have run with a MapPanel first.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MessagePanel : GameBasePanel
{
    public Transform _closeButton;
    public UIGrid _messGrid;
    public TextMeshProController noneLabel;

    /// <summary>
    /// Components currently in the grid. CreateMessage fills it, DeleteMessage shrinks it and
    /// ClearMessages empties it.
    /// </summary>
    private List<MessageComponent> _conList;
    private MapPanel _mapPanel;

    protected override void Awake()
    {
        base.Awake();
        _conList = new List<MessageComponent>();

        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;

    }

    protected override void EventButtonGroup( GameObject go)
    {
        if (go == null) return;

		if (_closeButton.gameObject == go)
        {
		    // The first accepted click clears the shared flag, so further clicks or drags on the
		    // button return here without closing twice.
		    if(canClickOrDrag == false) return;
		    canClickOrDrag = false;
		    CloseHandle(go);
        }
    }
    public override void Open(WindowInfo info)
    {

        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        _mapPanel = info.obj as MapPanel;
		CreateMessage();

    }
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.MessagePanel);
        WindowInfo windowInfo = new WindowInfo();
        windowInfo.parentPanel = UIPanelEnum.MessagePanel;
        // The map panel is reopened with parentPanel naming this panel, so it receives the panel
        // it is coming back from.
        PanelController.DisplayPanel(UIPanelEnum.MapPanel,windowInfo);
    }

    private void CreateMessage()
    {

        if (_mapPanel.friendsMessages != null && _mapPanel.friendsMessages.Length > 0)
        {
            object[] mapMessage = _mapPanel.friendsMessages;


            if (mapMessage != null && mapMessage.Length > 0)
            {
                int index = 0;
                // The prefab is loaded once and instantiated for each message below. Pending
                // picture requests are cleared before the new components are set up.
                Transform trans = GameObjectUtil.LoadGameObject("Component/MessageComponent");
                ConnectionCenter.GetInstance().ClearPicRequestList();
                foreach (var each in mapMessage)
                {

                    Dictionary<string, object> messasgeData = each as Dictionary<string, object>;

                    object reviceObject;
                    if (messasgeData.TryGetValue("data", out reviceObject))
                    {
                        string message = reviceObject as string;
                        string[] mesArr = message.Split(':');

                        // A "Send:Key" message is shown only while TileGameManager reports a
                        // locked area. Otherwise it is skipped and index does not advance, so
                        // component names stay consecutive. Entries without a "data" key are
                        // always shown.
                        if (mesArr[0] == "Send" && mesArr[1] == "Key")
                        {
                            if (TileGameManager.Instance.lockingArea == false)
                            {
                                continue;
                            }
                        }
                    }
                    MessageComponent messageComponent = GameObjectUtil.InstantiateObject(trans).GetComponent<MessageComponent>();
                    messageComponent.transform.name = "MessageComponent_" + index;
                    messageComponent.transform.parent = _messGrid.transform;
                    messageComponent.transform.localScale = Vector3.one;
                    messageComponent.mPanel = this;
                    messageComponent.SetMessage(messasgeData);
                    _conList.Add(messageComponent);
                    index++;
                }
            }
            else
            {
                noneLabel.IsOpen = true;
            }

            // The empty label also depends on keyCount. With 3 messages and keyCount 3, 3 - 3 = 0,
            // so the label opens even if components were created above.
            if (_mapPanel.friendsMessages != null && _mapPanel.friendsMessages.Length-_mapPanel.keyCount <= 0)
            {
                noneLabel.IsOpen = true;
            }

        }
        else
        {
            noneLabel.IsOpen = true;
        }

        _messGrid.Reposition();
    }

    public void DeleteMessage(MessageComponent mc)
    {
        if (_conList != null && _conList.Count>0)
        {
            _conList.Remove(mc);
            Destroy(mc.gameObject);
        }

        if (_conList == null || _conList.Count <= 0)
        {
            if (noneLabel != null)
            {
                noneLabel.IsOpen = true;
            }
        }

        // Destroy only removes the object at the end of the frame, so repositioning waits one
        // frame and lays out the grid without the deleted item.
        ScheduledTaskManager.main.WaitForFrame(1).Then(
           delegate 
            {
                if(_messGrid!= null)
                {
                    _messGrid.Reposition();
                }
               
            });
    }
    void ClearMessages(List<MessageComponent> _Com)
    {
        for(int i=0;i< _Com.Count; i++)
        {
            DestroyObject(_Com[i].gameObject);
        }
        _Com.Clear();
        // The empty label is hidden here, and CreateMessage reopens it when needed.
        noneLabel.IsOpen = false;
    }
    public override void Close()
    {
        ClearMessages(_conList);
        _mapPanel.GetMapMail();
        base.Close();
    }
}
