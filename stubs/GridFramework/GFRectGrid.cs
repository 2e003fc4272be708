// Stand-in for Grid Framework: GFRectGrid (rectangular grid; origin at the object's position, cells of size spacing).
using UnityEngine;

public class GFRectGrid : GFGrid
{
    /// <summary>Cell size per axis; the board's cells are 1.28 wide.</summary>
    public Vector3 spacing = new Vector3(1.28f, 1.28f, 1f);

    public override Vector3 GridToWorld(Vector3 gridPoint)
    {
        Vector3 origin = transform.position;
        return new Vector3(origin.x + gridPoint.x * spacing.x, origin.y + gridPoint.y * spacing.y, origin.z + gridPoint.z * spacing.z);
    }

    public override Vector3 WorldToGrid(Vector3 worldPoint)
    {
        Vector3 origin = transform.position;
        return new Vector3(Divide(worldPoint.x - origin.x, spacing.x), Divide(worldPoint.y - origin.y, spacing.y), Divide(worldPoint.z - origin.z, spacing.z));
    }

    private static float Divide(float value, float size)
    {
        return size == 0f ? 0f : value / size;
    }
}
