/*
 * Shows a star count by collecting the star sprites under _starParent once, hiding all of them,
 * then enabling the first count sprites, capped at how many exist.
 */
using UnityEngine;

public class StarComponent : GameBaseComponent
{
	public Transform 	_starParent;
	
	UISprite[] 		_starsTextures; 
	
	protected override void Awake()
	{
		base.Awake();
		
		if(_starParent != null)
		{
			if(_starsTextures == null || _starsTextures.Length == 0)
			{
				_starsTextures = _starParent.GetComponentsInChildren<UISprite>();
			}
		}
		UpdateStars(0);
	}
	
	public void UpdateStars(int count)
	{
		if(_starsTextures == null)
		{
			return;
		}
		
		
		for(int i = 0; i < _starsTextures.Length; ++i)
		{
			_starsTextures[i].enabled = false;
		}
		
		// Zero or negative counts leave every star hidden.
		if(count <= 0)
		{
			return;
		}
		
		int _count = Mathf.Min(count, _starsTextures.Length);
		
		for(int i = 0; i < _count; ++i)
		{
			_starsTextures[i].enabled = true;
		}
	}

}
