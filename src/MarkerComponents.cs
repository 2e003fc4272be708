/*
 * Empty marker components that carry no data or behaviour.
 */
using UnityEngine;

public class BackgroundBlocker : MonoBehaviour
{
}

//方块碰撞
public class TileBlocker : MonoBehaviour
{
}

public class WidgtReciver : MonoBehaviour
{
    
}
