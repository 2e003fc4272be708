/// <summary>
/// Store-neutral product names for StoreBase.PurchaseItem(ProductEnum, ...); no store defines any
/// yet, products are bought by their config id string.
/// </summary>
public enum ProductEnum
{
}
