/*
 * Lets the player type a short post and sends the text to the UI as an OnPostNotify message.
 * Closing sends the fixed string "active_effect" on the same channel instead. Open keeps the
 * window info, whose id is used to fill an empty post.
 */
using UnityEngine;

public class PostPanel : GameBasePanel
{
	public UIInput input;
	public Transform postButton;
	public Transform closeButton;
	
	private WindowInfo _windowInfo = new WindowInfo();
	
	protected override void Awake()
	{
		base.Awake();
		
		UIEventListener.Get(postButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(postButton.gameObject).onDrag += OnDragEvent;
		
		UIEventListener.Get(closeButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get(closeButton.gameObject).onDrag += OnDragEvent;
	}

	protected override void EventButtonGroup( GameObject go)
    {
        if (go == null) return;

		if (postButton.gameObject == go)
        {
		    if(canClickOrDrag == false) return;
		    canClickOrDrag = false;
		    PostHandle(go);
		}
        else if (closeButton.gameObject == go)
        {
		    if(canClickOrDrag == false) return;
		    canClickOrDrag = false;
		    CloseHandle(go);
        }
		
	}
	
	public override void Open(WindowInfo info)
    {
		
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
		_windowInfo = info;
		
		// Only English and Chinese set a placeholder. Other languages keep whatever defaultText
		// the input already has.
		if(Language.CurrentLanguage() == LanguageCode.EN){
			input.defaultText = "say something...";
		}else if(Language.CurrentLanguage() == LanguageCode.ZH){
			input.defaultText = "说些什么...";
		}
    }
	
	private void PostHandle(GameObject go)
    {
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		// An empty post is replaced by localized text formatted with the window id. int.Parse
		// throws if that id is not a whole number.
		if(input.value == string.Empty)
        {
			input.value = Language.Get<int>("WinTipsPanel.Label.ThreeStar",int.Parse(_windowInfo.id));
		}
        Debug.Log("post: "+input.value);
        // The panel is hidden before the notification is sent with the final text.
        PanelController.HidePanel(UIPanelEnum.PostPanel);
        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPostNotify, input.value);
    }
	
	 private void CloseHandle(GameObject go)
    {
	     SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
         PanelController.HidePanel(UIPanelEnum.PostPanel);
         NotifyUtil.SendNotifyToUI(UIMessageEnum.OnPostNotify, "active_effect");
     }
    
	
    public override void Close()
    {
        base.Close();
    }
}
