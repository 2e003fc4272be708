using UnityEngine;
/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class SortListTool : MonoBehaviour {

	// Use this for initialization
	void Start () {
        
	}
	void Update () {
	}
}
