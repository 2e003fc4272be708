/// <summary>
/// Which goods a shop or purchase panel shows: coins, items for coins, items or suits for cash, or both.
/// </summary>
public enum ShopTypeEnum
{
    None,
    Coin,
    Item,
    ItemByCash,
    ItemSuitByCash,
    Both
}
