using UnityEngine;

/// <summary>
/// Scene marker (battle camera) that, with CollectTilePos, places MenuPanel's collect group; only its transform is used.
/// </summary>
public class CollectPos : MonoBehaviour
{
}
