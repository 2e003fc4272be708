using System.Collections.Generic;

/// <summary>
/// For one colour, the chances that a spawned tile of it is a special tile type.
/// </summary>
[System.Serializable]
public class SpawnColorProbablityObject
{
    public TileElementEnum colorType;
    public List<SpawnProbablityObject> tileProbablityList = new List<SpawnProbablityObject>();
}
