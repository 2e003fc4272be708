/// <summary>
/// Result a store passes to a purchase callback: the product id and the billing answer.
/// </summary>
public class PurchaseResultData
{
    public string id;
    public PurchaseResultEnum result;
}
