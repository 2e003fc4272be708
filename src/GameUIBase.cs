/*
 * Shared base for game UI scripts. In Awake it caches the transform, points every UIAnchor below
 * it at the tagged UI camera, and then marks setup as done for subclasses that wait on isStartEnd.
 * Clicks and short drags are routed to the subclass's EventButtonGroup. The animation helpers wrap
 * LeanTween: most cancel tweens already on the target, apply the start value at once, then tween a
 * float whose per-frame callback gets the target transform from a Hashtable under the key tranObj.
 * It also switches widgets, colliders and text children on or off, and flips the language between
 * ZH and EN.
 */
using System.Collections;
using UnityEngine;

public abstract class GameUIBase : GameBaseBehaviour 
{
	/// <summary>
	/// Set at the end of Awake's setup; coroutines in GameBasePanel and GameBaseComponent poll it
	/// before going on.
	/// </summary>
	private bool _isStartEnd;
	/// <summary>
	/// 每个继承这个class的都要去实现下面那个EVENT_NAME 方法
	/// 比如检测到go 点击，我们可以用bool 去做处理
	/// </summary>
	/// <param name="go">Go.</param>
	protected abstract void EventButtonGroup(GameObject go);
    //是否能响应框体点击、滑动事件
    protected bool canClickOrDrag
    {
        set
        {
            // Backed by a static on PanelController, so every panel reads and writes one shared
            // flag.
            PanelController.panelActiveEnable = value;
        }
        get
        {
            return PanelController.panelActiveEnable;
        }
    }
    //最小滑动距离
    protected float dragDistance
    {
        // OnDragEvent does not treat drags longer than this many units as clicks.
        get{ return 10;}
    }
    /// <summary>
    /// Near-zero start scale that PlayCurveByScale grows to 1.
    /// </summary>
    private Vector3 smallVect = new Vector3(0.001f, 0.001f, 0.001f);

    protected bool isStartEnd
	{
		get{return _isStartEnd;}
	}

	/// <summary>
	/// Starts true; panels clear it in Close and set it again when they open.
	/// </summary>
	protected bool _isOpen = true;
	public bool isOpen{
		get{return _isOpen;}
	}

	/// <summary>
	/// A subclass that overrides Awake must call base.Awake, or isStartEnd stays false and its open
	/// coroutines wait forever.
	/// </summary>
	protected virtual void Awake()
	{
        Instance();
	}

	protected virtual void Start()
	{

	}

	private void Instance()
	{
		if (_transform == null)
        {
			_transform = transform;
        }
        
        // Runs before the flag is set, so waiting coroutines see anchors already bound to the UI
        // camera.
        FindUICameraInAnchor ();
		_isStartEnd = true;
	}

	protected void OnClickEvent(GameObject go)
	{
		// Null clicks are dropped before they reach the subclass.
		if (go == null)
			return;
		EventButtonGroup(go);
	}

	protected void OnDragEvent(GameObject go, Vector2 v)
	{
        // Example: a drag of (6, 8) has length 10, which is not above 10, so it still reaches
        // EventButtonGroup; (9, 9) has length about 12.7 and is ignored. A short drag is forwarded
        // even when go is null.
        if (Vector2.Distance(Vector2.zero, v) > dragDistance && go != null)
        {
			return;
		}
		EventButtonGroup(go);
	}

	protected virtual void InUIState()
	{
	}

    #region 动画部分
	/// <summary>
	/// 绘alpha动画(曲线控制单一动画)
	/// </summary>
	public void PlayAlphaByCurve(CurveInfo _info)
	{
		// Applies fromValue to every sprite, label, texture and text child at once, so the start
		// value shows even while a delay runs.
		foreach(var sprite in _info.tranObj.GetComponentsInChildren<UISprite>())
		{
			sprite.alpha = _info.fromValue;
		}
		foreach(var sprite in _info.tranObj.GetComponentsInChildren<UILabel>())
		{
			sprite.alpha = _info.fromValue;
		}
		foreach(var sprite in _info.tranObj.GetComponentsInChildren<UITexture>())
		{
			sprite.alpha = _info.fromValue;
		}
		foreach(var sprite in _info.tranObj.GetComponentsInChildren<TextMeshProController>())
		{
			sprite.SetAlpha(_info.fromValue);
		}
		// LeanTween hands this Hashtable back to UpdateAlphaValue on every update, which is how
		// the callback finds the transform.
		Hashtable hash = new Hashtable();
		hash.Add("tranObj",  _info.tranObj);
		LeanTween.value(_info.tranObj.gameObject, UpdateAlphaValue, _info.fromValue, _info.toValue, _info.timeObj)
				 .setOnUpdateParam(hash)
				 .setEase(_info.curveObj)
				 .setDelay(_info.delayObj);
	}

	void UpdateAlphaValue(float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash["tranObj"] as Transform;
		// Fetches the child components again on every update, so children added during the tween
		// are faded too.
		foreach(var sprite in _setTran.GetComponentsInChildren<UISprite>())
		{
			sprite.alpha = val;
		}
		foreach(var sprite in _setTran.GetComponentsInChildren<UILabel>())
		{
			sprite.alpha = val;
		}
		foreach(var sprite in _setTran.GetComponentsInChildren<UITexture>())
		{
			sprite.alpha = val;
		}
		foreach(var sprite in _setTran.GetComponentsInChildren<TextMeshProController>())
		{
			sprite.SetAlpha(val);
        }
	}

	/// <summary>
	/// 绘scale动画，中途允许打断
	/// </summary>
    public void PlayCurveByScale(CurveInfo _info)
	{
		// Each step checks tranObj for null, so a null target makes this do nothing.
		if(_info.tranObj != null)
		{
            CancelPlayLeanTween(_info.tranObj.gameObject);
		}	
        if (_info.tranObj!= null)
        {
            // Reset to near zero so that an interrupted scale-in starts again from the beginning,
            // not from its current size.
            _info.tranObj.localScale = smallVect;
        }	
        if (_info.tranObj!= null)
        {
            LeanTween.scale(_info.tranObj.gameObject, Vector3.one, _info.timeObj).setEase(_info.curveObj).setDelay(_info.delayObj);
        }
        
	}

	/// <summary>
	/// 循环持续放大缩小动画
	/// </summary>
    public void PlayCurveLoop(CurveInfo _info)
	{
        CancelPlayLeanTween(_info.tranObj.gameObject);
        // Starts at (1, 1.15) and ping-pongs toward (1.1, 1), so width and height swap between
        // stretched and squashed; each axis loops on its own tween with the same time and curve.
        _info.tranObj.localScale = new Vector3(1f, 1.15f, 1f);
        LeanTween.scaleY(_info.tranObj.gameObject, 1, _info.timeObj)
				 .setEase(_info.curveObj)
				 .setDelay(_info.delayObj)
				 .setLoopPingPong();
        LeanTween.scaleX(_info.tranObj.gameObject, 1.1f, _info.timeObj)
                .setEase(_info.curveObj)
                .setDelay(_info.delayObj)
                .setLoopPingPong();
    }

    public void PlayCurveLoop2(CurveInfo _info)
    {
        CancelPlayLeanTween(_info.tranObj.gameObject);
        // Starts at (0.93, 1.02) and ping-pongs to (1.02, 0.93), a milder swap of the two axes.
        _info.tranObj.localScale = new Vector3(0.93f, 1.02f, 1f);
        LeanTween.scaleY(_info.tranObj.gameObject, 0.93f, _info.timeObj)
                 .setEase(_info.curveObj)
                 .setDelay(_info.delayObj)
                 .setLoopPingPong();
        LeanTween.scaleX(_info.tranObj.gameObject, 1.02f, _info.timeObj)
                .setEase(_info.curveObj)
                .setDelay(_info.delayObj)
                .setLoopPingPong();
    }

    public void PlayCurveLoop3(CurveInfo _info)
    {
        CancelPlayLeanTween(_info.tranObj.gameObject);
        // Starts at (0.9, 1.1) and ping-pongs to (1.05, 0.9).
        _info.tranObj.localScale = new Vector3(0.9f, 1.1f, 1f);
        LeanTween.scaleY(_info.tranObj.gameObject, 0.9f, _info.timeObj)
                 .setEase(_info.curveObj)
                 .setDelay(_info.delayObj)
                 .setLoopPingPong();
        LeanTween.scaleX(_info.tranObj.gameObject, 1.05f, _info.timeObj)
                .setEase(_info.curveObj)
                .setDelay(_info.delayObj)
                .setLoopPingPong();
    }

    /// <summary>
    /// 绘Anchor位移动画（TopAnchor）
    /// </summary>
    public void MoveAnchorByTop(CurveInfo _info)
	{
        CancelPlayLeanTween(_info.tranObj.gameObject);
        // The anchor offset is an int, so fractional values are truncated here and in the
        // callback: fromValue 12.7 sets 12. The bottom, right and left methods follow the same
        // pattern on their own anchor, and all of them need a UIWidget on tranObj.
        _info.tranObj.GetComponent<UIWidget>().topAnchor.absolute = (int)_info.fromValue;
		Hashtable hash = new Hashtable();
		hash.Add("tranObj", _info.tranObj);
        LeanTween.value(_info.tranObj.gameObject, UpdateTopAnchorValue, _info.fromValue, _info.toValue, _info.timeObj)
				 .setOnUpdateParam(hash)
                 .setEase(_info.curveObj)
                 .setDelay(_info.delayObj);
	}

	void UpdateTopAnchorValue (float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash ["tranObj"] as Transform;
		_setTran.GetComponent<UIWidget> ().topAnchor.absolute = (int)val;
	}

	/// <summary>
	/// 绘Anchor位移动画（ButtomAnchor）
	/// </summary>
	public void MoveAnchorByButtom(CurveInfo _info)
		{
        CancelPlayLeanTween(_info.tranObj.gameObject);
        _info.tranObj.GetComponent<UIWidget>().bottomAnchor.absolute = (int)_info.fromValue;
			Hashtable hash = new Hashtable();
			hash.Add("tranObj", _info.tranObj);
        LeanTween.value(_info.tranObj.gameObject, UpdateBottomAnchorValue, _info.fromValue, _info.toValue, _info.timeObj)
				 .setOnUpdateParam(hash)
                 .setEase(_info.curveObj)
                 .setDelay(_info.delayObj);
    }

    void UpdateBottomAnchorValue(float val, object hash)
    {
        Hashtable _hash = hash as Hashtable;
        Transform _setTran = _hash["tranObj"] as Transform;
		_setTran.GetComponent<UIWidget>().bottomAnchor.absolute = (int)val;
    }

	/// <summary>
	/// 绘Anchor位移动画（RightAnchor）
	/// </summary>
	public void MoveAnchorByRight(CurveInfo _info)
		{
        CancelPlayLeanTween(_info.tranObj.gameObject);
        _info.tranObj.GetComponent<UIWidget>().rightAnchor.absolute = (int)_info.fromValue;
			Hashtable hash = new Hashtable();
			hash.Add("tranObj", _info.tranObj);
        LeanTween.value(_info.tranObj.gameObject, UpdateRightAnchorValue, _info.fromValue, _info.toValue, _info.timeObj)
				 .setOnUpdateParam(hash)
                 .setEase(_info.curveObj)
                 .setDelay(_info.delayObj);
    }

	void UpdateRightAnchorValue(float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash["tranObj"] as Transform;
		_setTran.GetComponent<UIWidget>().rightAnchor.absolute = (int)val;
	}

	/// <summary>
	/// 绘Anchor位移动画（LeftAnchor）
	/// </summary>
	public void MoveAnchorByLeft(CurveInfo _info)
		{
        CancelPlayLeanTween(_info.tranObj.gameObject);
        _info.tranObj.GetComponent<UIWidget>().leftAnchor.absolute = (int)_info.fromValue;
			Hashtable hash = new Hashtable();
			hash.Add("tranObj", _info.tranObj);
        LeanTween.value(_info.tranObj.gameObject, UpdateLeftAnchorValue, _info.fromValue, _info.toValue, _info.timeObj)
				 .setOnUpdateParam(hash)
                 .setEase(_info.curveObj)
                 .setDelay(_info.delayObj);
	}

	void UpdateLeftAnchorValue(float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash["tranObj"] as Transform;
		_setTran.GetComponent<UIWidget>().leftAnchor.absolute = (int)val;
	}

	/// <summary>
	/// 平移window使用的移动（curve）
	/// </summary>
	public void MoveHorizontalTranByCurve(CurveInfo _info)
	{
        CancelPlayLeanTween(_info.tranObj.gameObject);
        _info.tranObj.localPosition = new Vector3(_info.fromValue, _info.tranObj.localPosition.y, _info.tranObj.localPosition.z);
		Hashtable hash = new Hashtable();
		hash.Add("tranObj", _info.tranObj);
        LeanTween.value(_info.tranObj.gameObject, UpdateHorizontalTranByCurve, _info.fromValue, _info.toValue, _info.timeObj)
				 .setOnUpdateParam(hash)
                 .setEase(_info.curveObj)
                 .setDelay(_info.delayObj);
	}

	void UpdateHorizontalTranByCurve(float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash["tranObj"] as Transform;
		_setTran.localPosition = new Vector3(val, _setTran.localPosition.y, _setTran.localPosition.z);
	}

	/// <summary>
	/// 上下平移动画曲线
	/// </summary>
	public void MoveVerticalTran(CurveInfo _info)
	{
        CancelPlayLeanTween(_info.tranObj.gameObject);
        // Only y is written, and x and z are kept. Tweens already on the node are cancelled first,
        // including the tip's scale-in.
        _info.tranObj.localPosition = new Vector3(_info.tranObj.localPosition.x, _info.fromValue, _info.tranObj.localPosition.z);
		Hashtable hash = new Hashtable();
		hash.Add("tranObj", _info.tranObj);
        LeanTween.value(_info.tranObj.gameObject, UpdateVerticalTranByCurve, _info.fromValue, _info.toValue, _info.timeObj)
				 .setOnUpdateParam(hash)
                 .setEase(_info.curveObj)
                 .setDelay(_info.delayObj);
	}

	void UpdateVerticalTranByCurve(float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash["tranObj"] as Transform;
		_setTran.localPosition = new Vector3(_setTran.localPosition.x, val, _setTran.localPosition.z);
	}

	/// <summary>
	/// 星星pos
	/// </summary>
	protected void AimGroupAnimation(CurveInfo _info, float b)
	{
		Hashtable hash = new Hashtable();
		hash.Add("tranObj",  _info.tranObj);

		// Starts from the current top anchor, not from fromValue. Example: top 40 and b 20 tween
		// from 40 to 60 with easeInOutCirc; curveObj is not used, and tweens already running are
		// not cancelled.
		float from = _info.tranObj.GetComponent<UIWidget>().topAnchor.absolute;
		LeanTween.value(_info.tranObj.gameObject, UpdateTopValueByAnchor, from,
			from + b, _info.timeObj)
				 .setOnUpdateParam(hash)
				.setEase(LeanTweenType.easeInOutCirc)
				 .setDelay(_info.delayObj);
	}

	protected void UpdateTopValueByAnchor (float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash ["tranObj"] as Transform;
		_setTran.GetComponent<UIWidget> ().topAnchor.absolute = (int)val;
	}

	protected void UpdateTopValueByTran (float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash ["tranObj"] as Transform;
		_setTran.localPosition = new Vector3 (_setTran.localPosition.x, val, _setTran.localPosition.z);
	}

	/// <summary>
	/// 星星上浮消失
	/// </summary>
	public void PlayStarScore(CurveInfo _info)
	{
        CancelPlayLeanTween(_info.tranObj.gameObject);
        // Rises to local y 25 over timeObj, then OnStarYComplete fades its text.
        LeanTween.moveLocalY(_info.tranObj.gameObject, 25, _info.timeObj).setOnComplete(OnStarYComplete).setOnCompleteParam(_info.tranObj);
	}

	void OnStarYComplete(object _obj)
	{
		Transform _setTran = _obj as Transform;
		Hashtable hash = new Hashtable();
		hash.Add("tranObj",  _setTran);
		// Waits one second, then fades the text alpha from 1 to 0 over 0.3 seconds.
		LeanTween.value(_setTran.gameObject, UpdateLabelColorValue, 1, 0, 0.3f)
				 .setOnUpdateParam(hash)
				 .setDelay(1);
	}

	void UpdateLabelColorValue(float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _setTran = _hash["tranObj"] as Transform;
        TextMeshProController _tm = _setTran.GetComponent<TextMeshProController>();
		_tm.SetAlpha(val);
		// When the value reaches exactly 0, the text is turned off and put back at alpha 1 at the
		// local origin, ready to be used again.
		if (val == 0)
		{
			_tm.IsOpen = false;
			_tm.SetAlpha(1);
			_tm.transform.localPosition = Vector3.zero;
		}
	}

    //停止Tween
    public void CancelPlayLeanTween(GameObject _obj)
    {
        // Stops every LeanTween running on this object, not just the one the caller started.
        LeanTween.cancel(_obj);
    }

    public bool IsCurving(GameObject _obj)
    {
        // True while any LeanTween is active on the object, including the ping-pong scale loops,
        // which never end on their own.
        return LeanTween.isTweening(_obj);
    }

    #endregion

    public void WidgetEnable(Transform parent, bool isShow)
	{
		// Widgets, box colliders and text children are switched together, so a hidden node also
		// stops taking clicks.
		UIWidget[] uiArr = parent.GetComponentsInChildren<UIWidget>();
		if (uiArr != null && uiArr.Length>0)
		{
			for (int i = 0; i < uiArr.Length; i++)
			{
				uiArr[i].enabled = isShow;
			}
		}
		BoxCollider[] boxarr = parent.GetComponentsInChildren<BoxCollider>();
		if (boxarr != null && boxarr.Length > 0)
		{
			for (int i = 0; i < boxarr.Length; i++)
			{
				boxarr[i].enabled = isShow;
			}
		}
		TextMeshProController[] tmArr = parent.GetComponentsInChildren<TextMeshProController>();
		if (tmArr != null && tmArr.Length > 0)
		{
			foreach (TextMeshProController tm in tmArr)
			{
				tm.IsOpen = isShow;
			}
		}
	}

	public void OpenCollider(bool turnOn)
	{
		// Covers every Collider type under the cached transform, unlike BoxColliderEnable, which
		// touches only box colliders.
		ColliderEnable(_transform, turnOn);
	}

	protected void BoxColliderEnable(Transform rootObj, bool enable)
	{
		if (rootObj == null)
		{
			return;
		}

		BoxCollider[] boxes = rootObj.GetComponentsInChildren<BoxCollider>();

		foreach (BoxCollider box in boxes)
		{
			box.enabled = enable;
		}
	}

	protected void ColliderEnable(Transform rootObj, bool enable)
	{
		if (rootObj == null)
		{
			return;
		}
		
		Collider[] boxes = rootObj.GetComponentsInChildren<Collider>();
		
		foreach (Collider box in boxes)
		{
			box.enabled = enable;
		}
	}

	/// <summary>
	/// 设置当前GameUIBase下UIAnchor的UICamera
	/// </summary>
	private void FindUICameraInAnchor()
	{
		if (_transform == null)
		{
			_transform = transform;
		}
		UIAnchor[] widgetArr = _transform.GetComponentsInChildren<UIAnchor>();
		foreach (UIAnchor anchor in widgetArr)
		{
			// Each anchor gets the Camera on the object tagged UICamera, which is looked up again
			// for each anchor.
			anchor.uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		}
	}

    #region  切换语言

    protected virtual void ChangeLanguageHandle(GameObject go)
    {
        // Toggles only between ZH and EN: any language other than ZH switches to ZH.
        if (Language.CurrentLanguage() == LanguageCode.ZH)
        {
            Language.SwitchLanguage(LanguageCode.EN);
        }
        else
        {
            Language.SwitchLanguage(LanguageCode.ZH);
        }
        // Every NGUILocalizeM2H found is told to localize again, so visible text follows the
        // switch at once.
        NGUILocalizeM2H[] labels = GameObjectUtil.FindObjectsByType<NGUILocalizeM2H>();
        foreach (var item in labels)
        {
            item.Localize();
        }
    }

    #endregion
}
