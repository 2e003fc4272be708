/// <summary>
/// How the player logged in; saved by number in CommonInfo "Account" as "type:account", so None
/// is 0 and Facebook 1.
/// </summary>
public enum LoginTypeEnum
{
    None,
    Facebook
}
