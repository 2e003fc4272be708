// Stand-in for 2D Toolkit: tk2dUITweenItem (press scaling of a button; nothing to animate here).
using UnityEngine;

public class tk2dUITweenItem : MonoBehaviour
{
}
