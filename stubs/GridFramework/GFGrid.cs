// Stand-in for Grid Framework: GFGrid (base grid component, grid <-> world conversion).
using UnityEngine;

public abstract class GFGrid : MonoBehaviour
{
    public abstract Vector3 GridToWorld(Vector3 gridPoint);

    public abstract Vector3 WorldToGrid(Vector3 worldPoint);
}
