/// <summary>
/// Argument passed to a panel when PanelController opens it: where it was opened from and what it shows.
/// </summary>
public class WindowInfo
{
    public string id;
    public UIPanelEnum selfPanel;
    public UIPanelEnum parentPanel;
    public UIPanelEnum discernPanel;
    public ShopTypeEnum shopTypeEnum;
    public ItemType itemType;
    public string data;
    public object obj;
    public CloudLock cloudLock;
    public LevelInfoData levelInfoData;
    public bool isNewHighScore;
    public int score;
    public int raisedScore;
    public int stars;
    public int addCoin;
    public int addVoucher;
    public PurchaseProperty purchaseProperty;
}
