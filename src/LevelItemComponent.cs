/*
 * Drives one item slot in a level's UI, made of a count label, add and check sprites, an icon
 * texture and an optional use effect. Awake hides all of these through InitItem. UpdateComponent
 * or SetGiftInfo then fills the slot by setting ItemCount, which switches between showing the
 * number and showing the add prompt, and by assigning a texture, which also turns the slot's
 * collider back on. CheckItem changes the shown number by one without touching ItemCount, so while
 * an item is checked the label and the stored count differ by one.
 */
using UnityEngine;

public class LevelItemComponent : GameBaseComponent
{
	public int id;
	public ItemType itemType;
	public PurchaseProperty purchaseData;
	public TextMeshProController _countLabel;
	public UISprite _countSprite;
	public UISprite _addBg;
	public UISprite _addSprite;
	public UISprite _checkSprite;
	public UITexture _itemTexture;
	public UISprite forbit;
	public Transform itemBg;
	public Transform useEffect;
	private int _itemCount;
	/// <summary>
	/// A value of zero or less hides the label and count sprite, shows the add background and add
	/// sprite, and clears the check mark. A positive value writes the number into the label (3
	/// shows "3") and hides the add widgets. The check sprite is left unchanged for positive
	/// values.
	/// </summary>
	public int ItemCount
	{
		get
		{
			return _itemCount;
		}
		set
		{
			_itemCount = value;
			if (value <= 0)
			{
				if (_countLabel != null)
					_countLabel.IsOpen = false;
				if (_countSprite != null)
					_countSprite.enabled = false;
				if (_addBg != null)
					_addBg.enabled = true;
				if (_checkSprite != null)
					_checkSprite.enabled = false;
				if (_addSprite != null)
					_addSprite.enabled = true;
			}
			else
			{
				if (_countLabel != null)
				{
					_countLabel.text = value.ToString();
					_countLabel.IsOpen = true;
				}
				if (_countSprite != null)
					_countSprite.enabled = true;
				if (_addBg != null)
					_addBg.enabled = false;
				if (_addSprite != null)
					_addSprite.enabled = false;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Every instance gets its own fresh PurchaseProperty in Awake, replacing whatever was
		// assigned before.
		purchaseData = new PurchaseProperty();
		if (_checkSprite != null)
			_checkSprite.enabled = false;
		if (useEffect != null && useEffect.gameObject.activeSelf)
			useEffect.gameObject.SetActive(false);
		// InitItem disables the collider, so the slot cannot be clicked until UpdateTexture
		// receives a non-null icon.
		InitItem();
	}

	void OnEnable()
	{
		if (_itemCount <= 0)
			return;
		// Only slots that hold items do this. The label is closed on the next frame, then reopened
		// and refreshed a quarter second later.
		ScheduledTaskManager.main.WaitForFrame(0).Then(() => {
			if (_countLabel != null)
				_countLabel.IsOpen = false;
			ScheduledTaskManager.main.WaitFor(0.25f).Then(() => {
				if (_countLabel != null)
				{
					_countLabel.IsOpen = true;
					_countLabel.Refresh();
				}
			});
		}
		);
	}

	public void CheckItem(bool isCheck)
	{
		// An empty label has no number to adjust. Checking shows one fewer and unchecking adds it
		// back, so "3" becomes "2" and then "3" again. The label text must parse as an integer.
		if (_countLabel.text == string.Empty)
			return;
		if (_checkSprite != null)
			_checkSprite.enabled = isCheck;
		if (isCheck)
		{
			_countLabel.text = (int.Parse(_countLabel.text) - 1).ToString();
		}
		else
		{
			_countLabel.text = (int.Parse(_countLabel.text) + 1).ToString();
		}
	}

	/// <summary>
	/// 更新图片
	/// </summary>
	/// <param name="icon"></param>
	public void UpdateTexture(Texture2D icon)
	{
		// A null icon leaves both the texture and the collider as they were.
		if (icon == null)
			return;
		_itemTexture.enabled = true;
		_itemTexture.mainTexture = icon;

		if (_transform.GetComponent<Collider>() != null)
			_transform.GetComponent<Collider>().enabled = true;
	}
    /// <summary>
	/// 更新标签里的信息（道具的显示信息）
	/// </summary>
	/// <param name="_item"></param>
	public void UpdateComponent(ItemProperty _item)
	{
        id = _item.id;
        itemType = _item.type;
		// The count comes from the item system by item type, not from the passed ItemProperty.
		ItemCount = GameManager.Instance().ItemSystem.GetItemCount(itemType);
        UpdateTexture(ConfigContext.Instance.GetTexture2D(_item.texture));
	}

	public void SetGiftInfo(ItemProperty _item)
	{
		// Gift slots show the item's own conbinQuantity instead of the player's inventory count.
		ItemCount = _item.conbinQuantity;
		UpdateTexture(ConfigContext.Instance.GetTexture2D(_item.texture));
	}

	public void SetUseEffectActive(bool _active)
	{
		if (useEffect == null)
			return;
		// useEffect and itemBg are swapped so that only one of them is active. Nothing changes if
		// the effect is already in the requested state.
		if (useEffect.gameObject.activeSelf != _active)
		{
			useEffect.gameObject.SetActive(_active);
			itemBg.gameObject.SetActive(!_active);
		}
	}

    private void InitItem()
    {
        if (_transform.GetComponent<Collider>() != null)
            _transform.GetComponent<Collider>().enabled = false;
        if (_itemTexture != null)
            _itemTexture.enabled = false;
        if (_countLabel != null)
            _countLabel.IsOpen = false;
        if (_addSprite != null)
            _addSprite.enabled = false;
        if (_countSprite != null)
            _countSprite.enabled = false;
        if (_addBg != null)
            _addBg.enabled = false;
    }


}
