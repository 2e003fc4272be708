using UnityEngine;

/// <summary>
/// Asks before buying one item with coins. Yes hands the opener's window info to ItemSystem.BuyItem,
/// which charges, grants and returns to the opener; an opener that names no item (shop type None)
/// is short of lives, so the lives item is bought. An item by money (ItemByCash, from the level's
/// item bar; ItemSuitByCash, the failure panel's continue) goes to the store with the opener's
/// purchase entry and is added when paid; the continue item is then used at once. Close only hides.
/// </summary>
public class SureBuyPanel : GameBasePanel
{
    public Transform _yesButton;
    public Transform _closeButton;
    public TextMeshProController _priceLabel;

    private WindowInfo _windowInfo;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_yesButton.gameObject).onClick += OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnClickEvent;
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null || !canClickOrDrag)
        {
            return;
        }
        canClickOrDrag = false;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
        PanelController.HidePanel(UIPanelEnum.SureBuyPanel);
        if (_yesButton.gameObject == go && _windowInfo.shopTypeEnum == ShopTypeEnum.Item)
        {
            GameManager.Instance().ItemSystem.BuyItem(_windowInfo);
        }
        else if (_yesButton.gameObject == go)
        {
            WindowInfo info = _windowInfo;
            StoreManager.GetInstance().PurchaseItem(info.purchaseProperty.id, result =>
            {
                if (result.result != PurchaseResultEnum.PURCHASED)
                {
                    return;
                }
                GameManager.Instance().ItemSystem.AddItemForConsumption(info.itemType);
                if (info.shopTypeEnum == ShopTypeEnum.ItemSuitByCash)
                {
                    PanelController.HidePanel(UIPanelEnum.FailureReasonPanel);
                    GameManager.Instance().ItemSystem.UseItem(info.itemType, new ItemStateDate { useInGame = true });
                }
            });
        }
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        _windowInfo = info;
        if (info.shopTypeEnum == ShopTypeEnum.None)
        {
            info.shopTypeEnum = ShopTypeEnum.Item;
            info.itemType = ItemType.FiveMoreLife;
        }
        _priceLabel.text = info.shopTypeEnum == ShopTypeEnum.Item ? GameManager.Instance().ItemSystem.GetItemPropertyByType(info.itemType).price.ToString()
            : Language.Get<string>("ShopPanel.Label.ItemByCash", info.purchaseProperty.price.ToString());
    }
}
