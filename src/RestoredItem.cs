using System.Collections.Generic;

/// <summary>
/// Result of a restore: the billing answer and the product ids the store restored.
/// </summary>
public class RestoredItem
{
    public List<string> id;
    public PurchaseResultEnum result;
}
