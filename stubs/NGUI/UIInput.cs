// Stand-in for NGUI: UIInput (the typed value and the hint shown while it is empty).
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string value = "";
    public string defaultText = "";
}
