/*
 * Drives a two-state image button: selecting shows the widgets and text labels under _frontGroup
 * and hides those under _backGroup, and deselecting does the opposite. Separate setters enable the
 * click collider, the check sprite and the label text, each doing nothing when its target is
 * missing. Awake fetches the collider and starts the button selected.
 */
using UnityEngine;

public class ImageButtonComponent : GameBaseComponent {
	/// <summary>
	/// 选中按钮下面的图层
	/// </summary>
    public Transform _frontGroup;
	
	/// <summary>
	/// 未选中的下面的图层
	/// </summary>
    public Transform _backGroup;

    private BoxCollider _collider;

	/// <summary>
	/// 启动按钮的可用状态
	/// </summary>
    public bool EnableButton
	{
		set
		{
			if(_collider == null) return;

			_collider.enabled = value;
		}
	}

	/// <summary>
	/// 更新按钮显示的信息
	/// </summary>
    public string UpdateLabelInfo
	{
		set
		{
			if(_label == null) return;

			_label.text = value;
		}
	}
	
    public UISprite _enableSprite;

    public UILabel _label;

    public bool EnableCheck
    {
        set {
            if (_enableSprite == null)
            {
                return;
            }
            _enableSprite.enabled = value;
        }
    }

    public bool SelectButton
	{
		set
		{
			if(_frontGroup == null || _backGroup == null) return;

            // GetComponentsInChildren also returns components on the group itself and skips
            // inactive children, so only active widgets and labels are toggled.
            UIWidget[] _frontWidgetArray = _frontGroup.GetComponentsInChildren<UIWidget>();

            UIWidget[] _backWidgetArray = _backGroup.GetComponentsInChildren<UIWidget>();

            TextMeshProController[] _frontLabelArray = _frontGroup.GetComponentsInChildren<TextMeshProController>();

            TextMeshProController[] _backLabelArray = _backGroup.GetComponentsInChildren<TextMeshProController>();

			if(_frontWidgetArray != null && _frontWidgetArray.Length > 0)
			{
				foreach(UIWidget _item in _frontWidgetArray)
				{
					_item.enabled = value;
				}
			}
			
			if(_backWidgetArray != null && _backWidgetArray.Length > 0)
			{
				foreach(UIWidget _item in _backWidgetArray)
				{
					_item.enabled = !value;
				}
			}

            if (_frontLabelArray != null && _frontLabelArray.LongLength > 0)
			{
                foreach (TextMeshProController _item in _frontLabelArray)
				{
                    _item.IsOpen = value;
				}
            }

            if (_backLabelArray != null && _backLabelArray.LongLength > 0)
            {
                foreach (TextMeshProController _item in _backLabelArray)
                {
                    _item.IsOpen = !value;
                }
            }

		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		_collider = _transform.GetComponent<BoxCollider>();
		
		// Every button starts selected, with its front layer visible, until a caller sets
		// otherwise.
		SelectButton = true;
	}
}
