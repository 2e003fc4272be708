/// <summary>
/// Toast messages shown by GameBasePanel.PlayException; None shows nothing specific.
/// </summary>
public enum ExceptionEnum
{
    None,
    NeedNetwork,
    TimeOut,
    FullEnergy,
    BuySuccess,
    BuyFailed,
    LoginSuccess,
    ShareSuccess,
    ShareFailed,
    InviteSuccess,
    InviteFailed,
    RestoreSuccess,
    RestoreFailed,
    NoRestore,
    VideoError
}
