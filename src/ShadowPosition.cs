using UnityEngine;

/// <summary>
/// Follows obj horizontally only; its own height and depth are kept.
/// </summary>
public class ShadowPosition : MonoBehaviour {
	public Transform obj;
	

	// Update is called once per frame
	void Update () {
	transform.position = new Vector3(obj.position.x,transform.position.y,transform.position.z);
	}
}
