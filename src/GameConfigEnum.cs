/// <summary>
/// Build flavour: names the config under Resources/GameConfig, and its number is the product id
/// (pid) sent to the config server, so members keep their positions.
/// </summary>
public enum GameConfigEnum
{
    Android,
    STAndroid,
    STTest,
    BestTVAndroid,
    DalbeZoAndroid,
    TelleRenGooglePlay,
    QuataNexGooglePlay,
    TelleRenAppleStore2,
    BabiesFunAppleStore2
}
