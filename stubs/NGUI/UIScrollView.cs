// Stand-in for NGUI: UIScrollView (nothing scrolls without rendering).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition()
    {
    }
}
