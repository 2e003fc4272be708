using UnityEngine;

/// <summary>
/// Scene marker whose screen height places MenuPanel's blood bar group; only its transform is used.
/// </summary>
public class BloodPos : MonoBehaviour
{
}
