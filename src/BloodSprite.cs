using UnityEngine;

/// <summary>
/// Marks the blood bar sprite under a LabelUpTool; only its presence on the object is used.
/// </summary>
public class BloodSprite : MonoBehaviour
{
}
