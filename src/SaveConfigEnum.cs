/// <summary>
/// Encrypted config files written by DecryptConfigTool; the name is the file name under
/// Resources/Config.
/// </summary>
public enum SaveConfigEnum
{
    ItemConfig,
    UnibillProductConfig,
    KYProductConfig,
    YYProductConfig,
    UUProductConfig,
    STProduct_WoConfig,
    STProduct_AndGameConfig,
    STProduct_EGameConfig,
    STProduct_CTEConfig,
    STProduct_XiaoMiConfig
}
