/*
 * Reusable UI element that counts as open from Start and can be switched between usable and
 * unusable. Setting isUsed turns every collider under the cached transform on or off and tints its
 * widgets. It relies on that transform having been cached in Awake.
 */
using System.Collections;
using UnityEngine;

public class GameBaseComponent : GameUIBase
{
	public GameBaseComponent (){}

	protected override void EventButtonGroup (GameObject go){}
	
	public bool isUsed
	{
		set{
			OpenCollider (value);
			// Passes !value, so an unused element turns its widgets black.
			SetWidgetGrey (_transform, !value);
		}
	}

	protected override void Start ()
	{
		base.Start();
		_isOpen = true;
	}
	
	public virtual void SetWidgetGrey(UIWidget widget, bool isgrey)
	{
		if (widget == null)
		{
			return;
		}
		if (isgrey)
		{
			widget.color = Color.black;
		}
		else
		{
			widget.color = Color.white;
		}
	}
	
	public virtual void SetWidgetGrey(Transform root, bool isgrey)
	{
		UIWidget[] widgetArray = root.GetComponentsInChildren<UIWidget>();
		UILabel[] labelArray = root.GetComponentsInChildren<UILabel>();
		if (widgetArray == null || widgetArray.Length == 0)
		{
			return;
		}
		
		Color toColor = Color.white;
		if (isgrey)
		{
			toColor = Color.black;
		}
		else
		{
			toColor = Color.white;
		}
		foreach (UIWidget widget in widgetArray)
		{
			widget.color = toColor;
		}
		// This loop runs after the widget loop, and NGUI labels are widgets too, so labels always
		// end white with a white gradient, whichever way isgrey goes.
		foreach (UILabel label in labelArray)
		{
			label.color = Color.white;
			label.gradientTop = Color.white;
			label.gradientBottom = Color.white;
		}
	}

	IEnumerator ShowInspector ()
	{
		while (!isStartEnd)
			yield return null;
	}
	
	IEnumerator UnShowInspector ()
	{
		while (!isStartEnd)
			yield return null;
	}
	
	public void Show ()
	{
	}
	
	public void UnShow ()
	{
	}

	protected override void InUIState ()
	{
	}
}
