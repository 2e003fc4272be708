/*
 * Fills one shop item entry: localized name and shop description, raw price, bundle quantity and
 * icon from ConfigContext.
 */
using UnityEngine;

public class ItemComponent : GameBaseComponent {
    public ItemProperty itemData;

    public UITexture _itemTexture;

    public UILabel _itemName;

    public UILabel _itemPrice;

    public UILabel _itemDes;

	public UILabel _itemQuantity;

    protected override void Awake()
	{
		base.Awake();
	}

    public void UpdateTexture(Texture2D icon)
    {
        // A null icon keeps the previous texture.
        if (icon == null) return;

        _itemTexture.mainTexture = icon;
    }

    public void SetLevelInfo(ItemProperty _item)
    {
        itemData = _item;
        _itemName.text = Language.Get(_item.name);
        _itemPrice.text = _item.price.ToString();
        // The quantity shows only for bundles, e.g. 3 reads "x3", while 1 or less leaves it blank.
        if (_item.conbinQuantity > 1)
        {
            _itemQuantity.text = "x" + _item.conbinQuantity;
        }
        else
        {
            _itemQuantity.text = string.Empty;
        }
        _itemDes.text = Language.Get(_item.shopDescription);

        UpdateTexture(ConfigContext.Instance.GetTexture2D(_item.texture));
    }
}
