/// <summary>
/// Turns a layer into the bit mask the Physics2D raycasts filter by.
/// </summary>
public class LayerMaskUtil
{
    public static int GetRaycastLayer(LayerMaskEnum layer)
    {
        return 1 << (int)layer;
    }
}
