/*
 * Window panel that opens once its base setup has finished, orders its child UIPanels by depth,
 * and shows a short-lived tip box over itself. DelayOpen waits in a coroutine for Awake's setup,
 * then calls Open and stacks the panel depths. Close pushes the depth to -1, hides the tip box and
 * the loading effect, and hides the children if the panel is no longer open. PlayException brings
 * the tip box in with a scale-in and localized text. The tip leaves by a click, by
 * CloseExcepDirectly, or after a six-second timer, and isPlayed lets only the first of these
 * animate; excPlayId ties each timer to the play that started it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class GameBasePanel : GameUIBase
{
    /// <summary>
    /// Child panels ordered by depth, filled from the children in Awake when not assigned in the
    /// Inspector; index i gets the base depth plus i.
    /// </summary>
    public UIPanel[] uiPanels;
    private int baseDepth;
    /// <summary>
    /// 表示是否正在播异常包
    /// </summary>
    public bool isExcPlaying=false;
    /// <summary>
    /// Set by the first exit path of the current tip, so a click, a direct close and the timer
    /// cannot each animate it out.
    /// </summary>
    private bool isPlayed = false;
    /// <summary>
    /// Bumped on every play; a pending timer compares its captured copy with it, so an old timer
    /// cannot close a newer tip.
    /// </summary>
    private int excPlayId = 0;
    /// <summary>
    /// Once true, the cached component lists below are no longer filled, so they keep the children
    /// of the first tip node passed in.
    /// </summary>
    private bool hasGetAlpha = false;
    private ExceptionTran _ExceptionTran;
    private Transform _loadingEffect;

    private List<UISprite> spriteExcepList = new List<UISprite>();
    private List<UILabel> labelExcepList = new List<UILabel>();
    private List<UITexture> textureExcepList = new List<UITexture>();
    private List<TextMeshProController> textMeshExcepList = new List<TextMeshProController>();

    protected override void Awake()
    {
        base.Awake();
		if (uiPanels == null || uiPanels.Length < 1)
		{
			uiPanels = GetComponentsInChildren<UIPanel>();
		}
    }
		
    public void DelayOpen(WindowInfo info, int depth)
    {
        // StopAllCoroutines cancels an earlier pending open, so repeated calls open only once,
        // with the latest info and depth. Nothing starts while the object is inactive, because
        // Unity cannot start coroutines on an inactive object.
        StopAllCoroutines();
        if (gameObject.activeSelf)
            StartCoroutine(OpenInspector(info, depth));
    }
	#region UI 自用深度
	/// <summary>
	/// Example: depth 10 with three panels gives depths 10, 11 and 12; Close passes -1, which gives
	/// -1, 0 and 1.
	/// </summary>
	public void SetPanelDepth(int depth)
	{
		baseDepth = depth;
		for (var i = 0; i < uiPanels.Length; i++)
		{
			uiPanels[i].depth = depth + i;
		}
	}
	#endregion
    IEnumerator OpenInspector(WindowInfo info, int depth)
    {
        // Polls each frame until Awake's setup flag is set, so Open never runs on a panel that is
        // not set up yet.
        while (!isStartEnd)
            yield return null;
        _isOpen = true;
        Open(info);
        SetPanelDepth(depth);
    }

    public virtual void Open(WindowInfo info)
    {
        canClickOrDrag = true;
    }
	#region 缓存使用的方法
	public virtual void Close()
	{
		SetPanelDepth(-1);
		_isOpen = false;
        // The tip box and the loading effect exist only after a tip was played or GetLoadingEffect
        // was called, so each is checked for null first.
        if (_ExceptionTran != null)
        {
            WidgetEnable(_ExceptionTran.transform, false);
        }
        if (_loadingEffect != null)
        {
            SetLoadingEffectEnable(false);
        }
        InUIState();
        // canClickOrDrag is shared through PanelController, so closing one panel turns input back
        // on for every panel.
        canClickOrDrag = true;
    }

    public virtual void Clear()
	{

	}

	#endregion
	#region 隐藏和显示
	public virtual void Hide()
	{
		// Deactivates the children, not this object, so DelayOpen can still start its coroutine on
		// the panel later.
		GameObjectUtil.ActiveChildren(gameObject, false);
	}
	
	public virtual void Show()
	{
		
	}
	#endregion
    /// <summary>
    /// 播放提示框异常动画
    /// </summary>
    /// <param name="_excTran">节点</param>
    public void PlayException(ExceptionTran _excTran, ExceptionEnum _enum)
    {
        // While a tip is on screen, further requests do nothing until one of the exit paths clears
        // the flag.
        if (isExcPlaying)
        {
            return;
        }
        isExcPlaying = true;
        isPlayed = false;
        excPlayId++;

        //停止之前的curve
        CancelPlayLeanTween(_excTran.gameObject);
        // Remembered so that Close can hide this node's widgets later.
        _ExceptionTran = _excTran;
        //对节点绑定UIClick事件
        UIEventListener.Get(_ExceptionTran.gameObject).onClick += CloseExcepHandle;
        //修改该节点将要播放的位置
        _excTran.transform.localPosition = new Vector3(_excTran.transform.localPosition.x, _excTran.getStartPos.y, _excTran.transform.localPosition.z);
        // The lists are filled only on the first play; later plays reuse them to reset alpha,
        // which the previous fade-out left at 0.
        if (!hasGetAlpha)
        {
            spriteExcepList.AddRange(_excTran.transform.GetComponentsInChildren<UISprite>());
            textMeshExcepList.AddRange(_excTran.transform.GetComponentsInChildren<TextMeshProController>());
            labelExcepList.AddRange(_excTran.transform.GetComponentsInChildren<UILabel>());
            textureExcepList.AddRange(_excTran.transform.GetComponentsInChildren<UITexture>());
        }           
        hasGetAlpha = true;
        //将当前节点的alpha置1
        foreach (var sprite in spriteExcepList)
        {
            sprite.alpha = 1;
        }
        foreach (var sprite in textMeshExcepList)
        {
            sprite.SetAlpha(1);
        }
        foreach (var sprite in labelExcepList)
        {
            sprite.alpha = 1;
        }
        foreach (var sprite in textureExcepList)
        {
            sprite.alpha = 1;
        }
        // ExceptionEnum.None and any unlisted value keep whatever label text the node already had.
        switch (_enum)
        {
            case ExceptionEnum.NeedNetwork:
				_excTran.setExceptionLabel(Language.Get("MapPanel.Label.NeedNetwork"));
                break;
            case ExceptionEnum.TimeOut:
				_excTran.setExceptionLabel(Language.Get("DailyLandingPanel.Label.TimeOut"));
                break;
            case ExceptionEnum.FullEnergy:
				_excTran.setExceptionLabel(Language.Get("SureUsePanel.Label.FullEnergy"));
                break;
            case ExceptionEnum.BuySuccess:
				_excTran.setExceptionLabel(Language.Get("SureBuyPanel.Label.BuySuccess"));
                break;
            case ExceptionEnum.BuyFailed:
				_excTran.setExceptionLabel(Language.Get("SureBuyPanel.Label.BuyFailed"));
                break;
            case ExceptionEnum.LoginSuccess:
				_excTran.setExceptionLabel(Language.Get("SureBuyPanel.Label.LoginSuccess"));
                break;
            case ExceptionEnum.ShareSuccess:
				_excTran.setExceptionLabel(Language.Get("WinTipsPanel.Label.ShareSuccess"));
                break;
            case ExceptionEnum.ShareFailed:
				_excTran.setExceptionLabel(Language.Get("WinTipsPanel.Label.ShareFailed"));
                break;
            case ExceptionEnum.InviteSuccess:
				_excTran.setExceptionLabel(Language.Get("WinTipsPanel.Label.InviteSuccess"));
                break;
            case ExceptionEnum.InviteFailed:
				_excTran.setExceptionLabel(Language.Get("WinTipsPanel.Label.InviteFailed"));
                break;
            case ExceptionEnum.RestoreSuccess:
				_excTran.setExceptionLabel(Language.Get("RemoveAdsPanel.Label.RestoreSuccess"));
                break;
            case ExceptionEnum.RestoreFailed:
				_excTran.setExceptionLabel(Language.Get("RemoveAdsPanel.Label.RestoreFailed"));
                break;
            case ExceptionEnum.NoRestore:
				_excTran.setExceptionLabel(Language.Get("RemoveAdsPanel.Label.NoRestore"));
                break;
            case ExceptionEnum.VideoError:
                _excTran.setExceptionLabel(Language.Get("SureUsePanel.Label.VideoError"));
                break;
            case ExceptionEnum.None:
                break;
            default:
                break;
        }
        //播放缩放动画
        WidgetEnable(_excTran.transform, true);
        #region position
        // Scale-in: PlayCurveByScale shrinks the node to 0.001 and grows it to 1 over 0.2 seconds
        // on curve03.
        CurveInfo mInfo_1 = new CurveInfo();
        mInfo_1.tranObj = _excTran.transform;
        mInfo_1.curveObj = CurveLibrary.Instance.curve03;
        mInfo_1.timeObj = 0.2f;
        PlayCurveByScale(mInfo_1);
        #endregion
        // Starts the six-second auto-close timer for this play.
        WaitToClose(_excTran);
    }

    /// <summary>
    /// 直接关闭异常响应
    /// </summary>
    public void CloseExcepDirectly(ExceptionTran _excTran)
    {
        // Shares isPlayed with the click and timer paths, so whichever exit comes first wins.
        if (isPlayed)
        {
            return;
        }
        else
        {
            isPlayed = true;
        }
        //点击后无法继续响应UI事件
        BoxColliderEnable(_excTran.transform, false);
        #region alpha
        // The alpha fade and the upward move each take 0.01 seconds, so the tip vanishes almost at
        // once, unlike the exit of 0.2 plus 0.3 seconds in the click and timer paths.
        CurveInfo mInfo_1 = new CurveInfo();
        mInfo_1.tranObj = _excTran.transform;
        mInfo_1.delayObj = 0.01f;
        mInfo_1.timeObj = 0.01f;
        mInfo_1.fromValue = 1;
        mInfo_1.toValue = 0;
        PlayAlphaByCurve(mInfo_1);
        #endregion
        #region position
        CurveInfo mInfo = new CurveInfo();
        mInfo.tranObj = _excTran.transform;
        mInfo.curveObj = CurveLibrary.Instance.curve09;
        mInfo.timeObj = 0.01f;
        mInfo.fromValue = _excTran.getStartPos.y;
        mInfo.toValue = _excTran.getStartPos.y + 100;
        MoveVerticalTran(mInfo);
        #endregion
        // Cleared right away, before the tweens finish, so a new tip may be played while this one
        // is still fading.
        isExcPlaying = false;
    }

    /// <summary>
    /// 关闭异常消息（非情空）
    /// </summary>
    private void CloseExcepHandle(GameObject go)
    {
        if (isPlayed)
        {
            return;
        }
        isPlayed = true;
        // The clicked object is the tip node itself, because the handler is registered on that
        // node in PlayException.
        ExceptionTran _excTran = go.GetComponent<ExceptionTran>();
        //点击后无法继续响应UI事件
        BoxColliderEnable(_excTran.transform, false);
        #region position
        // Moves up 100 units from the start height over 0.2 seconds; the fade starts 0.2 seconds
        // later and lasts 0.3, so the tip rises first and then fades.
        CurveInfo mInfo = new CurveInfo();
        mInfo.tranObj = _excTran.transform;
        mInfo.curveObj = CurveLibrary.Instance.curve09;
        mInfo.timeObj = 0.2f;
        mInfo.fromValue = _excTran.getStartPos.y;
        mInfo.toValue = _excTran.getStartPos.y + 100;
        MoveVerticalTran(mInfo);
        #endregion
        #region alpha
        CurveInfo mInfo_1 = new CurveInfo();
        mInfo_1.tranObj = _excTran.transform;
        mInfo_1.delayObj = 0.2f;
        mInfo_1.timeObj = 0.3f;
        mInfo_1.fromValue = 1;
        mInfo_1.toValue = 0;
        PlayAlphaByCurve(mInfo_1);
        #endregion
        isExcPlaying = false;
    }

    /// <summary>
    /// 等待指定时间之后异常提示框消失
    /// </summary>
    private void WaitToClose(ExceptionTran _excTran)
    {
        // Captures the play id: if another tip is played within six seconds the ids differ, and
        // this timer returns without touching the newer tip.
        int playId = excPlayId;
        ScheduledTaskManager.main.WaitFor(6.0f).Then(delegate
        {
            if (isPlayed || playId != excPlayId)
            {
                return;
            }
            isPlayed = true;
        #region position
            BoxColliderEnable(_excTran.transform, false);
        CurveInfo mInfo = new CurveInfo();
        mInfo.tranObj = _excTran.transform;
        mInfo.curveObj = CurveLibrary.Instance.curve09;
        mInfo.timeObj = 0.2f;
        mInfo.fromValue = _excTran.getStartPos.y;
        mInfo.toValue = _excTran.getStartPos.y + 100;
        MoveVerticalTran(mInfo);
        #endregion
        #region alpha
        CurveInfo mInfo_1 = new CurveInfo();
        mInfo_1.tranObj = _excTran.transform;
        mInfo_1.delayObj = 0.2f;
        mInfo_1.timeObj = 0.3f;
        mInfo_1.fromValue = 1;
        mInfo_1.toValue = 0;
        PlayAlphaByCurve(mInfo_1);
        #endregion
        isExcPlaying = false;
		});

    }

    /// <summary>
    /// 获取ui loading 动画
    /// </summary>
    public void GetLoadingEffect(Transform _parent)
    {
        // The effect prefab is loaded and instantiated only once; later calls just move the same
        // instance under the new parent.
        if (_loadingEffect == null)
        {
            Transform _temp = GameObjectUtil.LoadGameObject("Effect01/Prefab/UIFx/LoadingEffect");
            _loadingEffect = GameObjectUtil.InstantiateObject(_temp.transform);
        }
        // Local position and rotation are zeroed and scale is set to one, so the effect sits at
        // the parent's origin, and it starts hidden.
        _loadingEffect.parent = _parent;
        _loadingEffect.localPosition = Vector3.zero;
        _loadingEffect.localEulerAngles = Vector3.zero;
        _loadingEffect.localScale = Vector3.one;
        SetLoadingEffectEnable(false);
    }

    /// <summary>
    /// 开启或关闭loading动画
    /// </summary>
    public void SetLoadingEffectEnable(bool isActive)
    {
        if (_loadingEffect == null)
        {
            return;
        }
        _loadingEffect.gameObject.SetActive(isActive);
    }
	
	protected override void InUIState ()
	{
		if (!isOpen)
			Hide ();
	}

    protected override void EventButtonGroup (GameObject go){}
}
