/*
 * Forwards the animation event OnAnimationComplete to the Tile component on this object's parent,
 * when one exists.
 */
using UnityEngine;

public class AnimationEventHelper : MonoBehaviour 
{
	private Tile _ownerTile;
	
	void Awake()
	{
		_ownerTile = transform.parent.GetComponent<Tile>();
	}
	
	void OnAnimationComplete()
	{
		if(_ownerTile != null) _ownerTile.OnAnimationComplete();
	}
}
