using UnityEngine;

/// <summary>
/// Board tuning on the TileGameManager object: hint delay, swap and drop speeds, pauses, the
/// highest row count and the z depth of each blocker sprite. The defaults are the scene values.
/// </summary>
public class TileConfigData : MonoBehaviour
{
    // Seconds of idle play before a possible move is hinted.
    public float hintTime = 5f;
    // Seconds a swap tween takes.
    public float tileSwapSpeed = 0.15f;
    public float tileSlideDelay = 0.2f;
    public float spawnPause = 0.05f;
    public float destroyPause = 0.1f;
    public int rowCountMax = 9;

    // Drop speeds in world units per second (one cell is 1.28 units).
    public float tileDropInitSpeed = 8f;
    public float tileDropGravity = 40f;
    public float tileDropMaxSpeed = 20f;
    public float tileDropSpeed = 8f;

    // Sprite z per blocker type: positive is behind the tiles (z 0), negative in front.
    public int blockerIceLayer = 1;
    public int blockerHeavyIceLayer = 1;
    public int blockerCrackedStoneLayer = 0;
    public int blockerStoneLayer = 0;
    public int blockerRockLayer = 0;
    public int blockerCageLayer = -1;
    public int blockerChameleonLayer = -1;
    public int blockerSpiderWebLayer = -1;
    public int blockerQuickSandLayer = 0;
    public int blockerColorStarLayer = 0;
}
