/*
 * Sets one render queue value on the shared material of this object's Renderer and on every
 * ParticleSystem renderer and TrailRenderer below it. Because of ExecuteInEditMode, this also runs
 * in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SZUIRenderQueue : MonoBehaviour {
	public int renderQueue=4000;

	// Use this for initialization
	void Start () {
		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().sharedMaterial != null) {
			// sharedMaterial is changed, so every renderer using that material gets the new queue.
			GetComponent<Renderer>().sharedMaterial.renderQueue = renderQueue;
		}

		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		if (systems == null || systems.Length <= 0)
			return;

		foreach (ParticleSystem item in systems) {
			if (item.transform.GetComponent<Renderer>() != null && item.transform.GetComponent<Renderer>().sharedMaterial != null) {
				item.transform.GetComponent<Renderer>().sharedMaterial.renderQueue = renderQueue;
			}
			if (item.transform.GetComponent<TrailRenderer>() != null && item.transform.GetComponent<TrailRenderer>().sharedMaterial != null) {
				item.transform.GetComponent<TrailRenderer>().sharedMaterial.renderQueue = renderQueue;
			}
		}
	}
}
