/*
 * Lets the player pick in-game friends and send them a request whose kind comes from the opening
 * WindowInfo data, with "Life" and "Key" choosing the title. Opening rebuilds one
 * AskRequestComponent per friend id under the grid, after destroying any left from before. Friend
 * pictures are loaded one component at a time: SetNextComponent takes the head of a second list
 * and calls SetRequestInfo on it, and it is public so it can be called again for the next one.
 * Sending gathers the checked ids, passes them with the request kind to ConnectionCenter and hides
 * the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class AskRequestPanel : GameBasePanel
{
  public UIGrid requestGrid;

  public Transform _checkAllButton;
  public Transform _sentButton;
  public Transform _closeButton;

  public TextMeshProController titleLable;

  List<AskRequestComponent> _conList;
  List<AskRequestComponent> _conListForSetPic;
  private string data;

  public AskRequestPanel()
  {

  }

  protected override void Awake()
  {
    base.Awake();

    _conList = new List<AskRequestComponent>();
    _conListForSetPic = new List<AskRequestComponent>();

    UIEventListener.Get(_checkAllButton.gameObject).onClick += OnClickEvent;
    UIEventListener.Get(_checkAllButton.gameObject).onDrag += OnDragEvent;
    UIEventListener.Get(_sentButton.gameObject).onClick += OnClickEvent;
    UIEventListener.Get(_sentButton.gameObject).onDrag += OnDragEvent;
    UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
    UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
  }

  protected override void EventButtonGroup(GameObject go)
  {
    if (null == go) { return; }

    if (_checkAllButton.gameObject == go)
    {
      // Check-all is not gated by canClickOrDrag, so it can be toggled any number of times while
      // send and close act once.
      CheckAllHandle(go);
    }
    else if (_sentButton.gameObject == go)
    {
      if (!canClickOrDrag) 
      {
        return;
      }
      canClickOrDrag = false;

      SendHandle(go);
    }
    else if (_closeButton.gameObject == go)
    {
      if (!canClickOrDrag) 
      {
        return;
      }
      canClickOrDrag = false;

      CloseHandle(go);
    }
  }

  public override void Open(WindowInfo info)
  {
    base.Open(info);

    SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));

    // Kept for SendHandle's "Request" parameter; a value other than "Life" or "Key" leaves the
    // title unchanged.
    data = info.data;

    if (data == "Life")
    {
      titleLable.text = Language.Get("AskRequestPanel.Label.Title");
    }
    else if (data == "Key")
    {
      titleLable.text = Language.Get("AskRequestPanel.Label.UnlockTitle");
    }

    CreateRequest();
  }


  /// <summary>
  /// Toggles the check state of all listed friends.
  /// </summary>
  /// <param name="go"></param>
  void CheckAllHandle(GameObject go)
  {
    SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

    if (_conList == null || _conList.Count <= 0)
    {
      return;
    }

    // flag ends true only when every friend is already checked. Example: three friends with two
    // checked gives false, so all three become checked; with all three checked, all become
    // unchecked.
    bool flag = true;
    foreach(AskRequestComponent con in _conList)
    {
      flag = con.IsChecked && flag;
    }

    foreach (AskRequestComponent con in _conList)
    {
      con.IsChecked = !flag;
    }
  }

  /// <summary>
  /// Sends the request to all checked friends.
  /// </summary>
  /// <param name="go"></param>
  void SendHandle(GameObject go)
  {
    SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

    if (_conList == null || _conList.Count <= 0)
    {
      return;
    }

    // Ids are collected in list order; when nothing is checked an empty list is still passed to
    // SendAppRequest.
    List<string> list = new List<string>();

    foreach (AskRequestComponent con in _conList)
    {
      if (con.IsChecked)
      {
        list.Add(con.id);
      }
    }

    foreach (string id in list)
    {
      Debug.Log("Send to : " + id);
    }
    Dictionary<string, string> parameters = new Dictionary<string, string>();
    parameters.Add("Request", data);
    // The callback only logs the result, and the panel is hidden straight after the call rather
    // than on completion.
    ConnectionCenter.GetInstance().SendAppRequest(list, "Request", parameters, 5, 10, (x) => {
      Debug.Log("SendHandle : " + x);
    });
    PanelController.HidePanel(UIPanelEnum.AskRequestPanel);
  }

  void CloseHandle(GameObject go)
  {
    SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

    PanelController.HidePanel(UIPanelEnum.AskRequestPanel);
  }

  static System.Action<bool> xz;

  void CreateRequest()
  {
    // Clearing first keeps a reopened panel from holding duplicate components.
    ClearAskRequests();
    Transform prefab = GameObjectUtil.LoadGameObject("Component/AskRequestComponent");
    List<string> ids = SocialPlatformManager.GetInstance().GetInGameFriendsIds(0);
    if (ids != null && ids.Count > 0)
    {
      for (int i = 0; i < ids.Count; i++)
      {
        AskRequestComponent com = GameObjectUtil.InstantiateObject(prefab).GetComponent<AskRequestComponent>();
        com.transform.gameObject.name = "AskRequestComponent_" + i;

        com.father = this;
        com.transform.parent = requestGrid.transform;

        com.transform.localPosition = Vector3.zero;

        com.transform.localScale = Vector3.one;

        // Name
        com.id = ids[i];	

        SocialPlayerInfo info = SocialPlatformManager.GetInstance().GetFriendInfoById(ids[i]);

        if (info != null)
        {
          // A friend with no info record is shown under the name "other".
          com.name.text = SocialPlatformManager.GetInstance().GetFriendInfoById(ids[i]).nickName;
        }
        else
        {
          com.name.text = "other";
        }

        _conList.Add(com);
        _conListForSetPic.Add(com);
      }
    }

    // The picture request list is cleared before the first picture is set.
    ConnectionCenter.GetInstance().ClearPicRequestList();
    SetNextComponent();


    requestGrid.Reposition();
  }

  public void SetNextComponent()
  {
    // Each call takes and removes only the head, so one component gets its picture per call; an
    // empty list makes it a no-op.
    if (_conListForSetPic != null && _conListForSetPic.Count > 0)
    {
      AskRequestComponent askRequestComponent = _conListForSetPic[0];
      _conListForSetPic.RemoveAt(0);
      askRequestComponent.SetRequestInfo();
    }
  }

  void DeleteComponent(GameObject go)
  {
    // The component is ended and dropped from _conList only; it stays in _conListForSetPic and its
    // GameObject is not destroyed here.
    AskRequestComponent component = go.GetComponent<AskRequestComponent>();
    component.OnEnd();
    _conList.Remove(component);
  }

  void ClearAskRequests()
  {
    // Both lists are cleared only when _conList has entries; each component is ended before its
    // GameObject is destroyed.
    if (_conList != null && _conList.Count > 0)
    {
      for (int i = 0; i < _conList.Count; i++)
      {
        _conList[i].OnEnd();
        GameObject.DestroyObject(_conList[i].gameObject);
      }

      _conList.Clear();
      _conListForSetPic.Clear();
    }
  }

  public override void Close()
  {
    // Components are torn down before the base close runs, so none outlive the panel.
    ClearAskRequests();

    base.Close();
  }

}
