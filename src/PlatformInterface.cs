/// <summary>
/// A publisher platform that sells products itself.
/// </summary>
public interface PlatformInterface
{
    void PurchaseItem(string productId);
}
