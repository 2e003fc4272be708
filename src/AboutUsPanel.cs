using UnityEngine;

public class AboutUsPanel : GameBasePanel
{
    public Transform _confirmButton;
    public Transform _closeButton;
    public TextMeshProController gameName;
    public TextMeshProController gameType;
    public TextMeshProController companyName;
    public TextMeshProController phoneNumber;
    public TextMeshProController eMail;
    public TextMeshProController version;

    protected override void Awake()
{
        base.Awake();

		// Awake runs once per component, so each button gets exactly one click and one drag
		// subscription from this panel.
		UIEventListener.Get (_confirmButton.gameObject).onClick += OnClickEvent;
		UIEventListener.Get (_confirmButton.gameObject).onDrag += OnDragEvent;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += OnDragEvent;
    }

	void Start ()
    {
       
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        // Both branches call the same handler, so confirming and closing behave the same way.
        if (_confirmButton.gameObject == go)
        {
            ConfirmHandle(go);
        }
        else if(_closeButton.gameObject == go)
        {
            ConfirmHandle(go);
        }
    }

    private void ConfirmHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.AboutUsPanel);
    }

    public override void Open(WindowInfo info)
    {
        // The base Open runs first, and then all six labels are set.
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        // The labels are rewritten on every Open, so any change made to them while the panel is
        // shown is lost the next time it opens.
        gameName.text = "游戏名称：魔法奇缘";
        gameType.text = "游戏类型：三消";
        companyName.text = "本游戏版权归\n示例星辰科技\n有限公司所有";
        phoneNumber.text = "客服电话：000-0000-0000";
        eMail.text = "客服邮箱：support@studio.example";
        version.text = "版本：1.1.3";
    }

    public override void Close()
    {
        base.Close();
    }
}
