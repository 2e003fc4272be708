using UnityEngine;

/// <summary>
/// Payload handed to the tile states through Go*State(object): who moved, where to, and the score
/// a destruction is worth.
/// </summary>
public class TileStateData
{
    public Gesture gesture;
    public TileBehaviour sourceTile;
    public TileBehaviour switchTile;
    public Vector3 targetPosition;
    public TileContainerBase container;
    public TileContainerBase targetContainer;
    public ItemTypeEnum itemType;
    public TileTypeEnum tileType;
    public tk2dTextMesh label;
    public GameObject obj;
    public int score;
}
