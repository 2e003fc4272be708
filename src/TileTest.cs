/*
 * Debug helper: releasing key 1 sets the container to Unfilled, and releasing key 2 changes the
 * tile's element to TileTree.
 */
using UnityEngine;

public class TileTest : MonoBehaviour {

    public TileContainerBase container;
    public Tile tile;

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            container.containerState = TileContainerStateEnum.Unfilled;   
        }
        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            tile.tileElementType = TileElementEnum.TileTree;
        }
    }

}
