/// <summary>
/// Billing channels that need their own account login before paying.
/// </summary>
public interface LoginInterface
{
    void Login(bool isLandScape);
}
