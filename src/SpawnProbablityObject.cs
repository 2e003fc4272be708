/// <summary>
/// One weighted entry of a spawn setting: the colour (probablitySetting) or the tile type
/// (tileProbablityList) and its probability.
/// </summary>
[System.Serializable]
public class SpawnProbablityObject
{
    public TileElementEnum element;
    public TileTypeEnum tileType;
    public float probablity;
}
