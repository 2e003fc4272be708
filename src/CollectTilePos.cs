using UnityEngine;

/// <summary>
/// Scene marker (main camera) that, with CollectPos, places MenuPanel's collect group; only its transform is used.
/// </summary>
public class CollectTilePos : MonoBehaviour
{
}
