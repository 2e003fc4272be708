/// <summary>
/// Save file names: PlayerInfo (per account) and CommonInfo (per device), and the common files
/// that queue each kind of server request until it is sent.
/// </summary>
public enum FileEnum
{
    PlayerInfo,
    CommonInfo,
    LevelInfoRequest,
    ConsumptionRequest,
    ReChargeRequest,
    AddCoinsRequest,
    DeleteUserRequest,
    AreaLockRequest,
    AreaKeyRequest,
    EnergyRequest,
    EnergyTimeRequest,
    EnergySizeRequest,
    ToolsRequest,
    FirstPayRequest
}
