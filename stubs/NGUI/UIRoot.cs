// Stand-in for NGUI: UIRoot (marks the root of a UI hierarchy).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
