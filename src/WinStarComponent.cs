/*
 * Plays a staggered star reveal on a win. Awake finds the StarParent child, collects its sprites
 * and sorts them left to right. UpdateStars schedules one reveal per star, 0.7 s apart. Each
 * reveal plays a numbered sound, widens the star sprite by 120 and tweens it back over 0.08 s,
 * then attaches a shine effect on completion.
 */
using UnityEngine;
using System.Collections;

public class WinStarComponent : GameBaseComponent
{
	Transform 	_starParent;
	
	UISprite[] 		_starsBGTextures;
	
	[SerializeField]
	UISprite[]		_starsTextures;
	
	protected override void Awake()
	{
		base.Awake();
		
		_starParent = _transform.FindChild("StarParent");
		
		if(_starsBGTextures == null || _starsBGTextures.Length == 0)
		{
			_starsBGTextures = _starParent.GetComponentsInChildren<UISprite>();
		}
		BubbleSort();
		UpdateStars(0);
	}
	
	/// <summary>
	/// Bubble sort by world x, ascending, so index 0 is the leftmost star.
	/// </summary>
	void BubbleSort()
	{
		for(int i = 0; i < _starsBGTextures.Length; ++i)
		{
			for(int j = 0; j < _starsBGTextures.Length - 1 - i; ++j)
			{
				if(_starsBGTextures[j].transform.position.x > _starsBGTextures[j + 1].transform.position.x)
				{
					UISprite _sprite = _starsBGTextures[j];
					_starsBGTextures[j] = _starsBGTextures[j + 1];
					_starsBGTextures[j + 1] = _sprite;
				}
			}
		}
	}
	
	public void UpdateStars(int count)
	{
		if(_starsBGTextures == null)
		{
			return;
		}
		if(count <= 0)
		{
			return;
		}
		// The count is capped by the number of background sprites; a count of 3 with five sprites
		// schedules three reveals.
		int _count = Mathf.Min(count, _starsBGTextures.Length);
		for(int i = 0; i < _count; ++i)
		{
			// A per-iteration copy lets each delegate keep its own index; for example, i = 2 waits
			// 1.4 s and plays "Star3".
			int _index = i;
			ScheduledTaskManager.main.WaitFor(_index * 0.7f).Then(delegate()
				                                                      {
				SoundManager.PlaySFX(SoundManager.LoadFromGroup("Star" + (_index + 1)));
				Hashtable hash = new Hashtable();
				hash.Add("tranObj", _starsTextures[_index].transform);
				int begin = _starsTextures[_index].width;
				// The sprite starts 120 wider and shrinks back to its original width, which makes
				// it pop.
				_starsTextures[_index].width += 120;
				_starsTextures[_index].gameObject.SetActive(true);
				LeanTween.value(_starsTextures[_index].gameObject, UpdateWidth, _starsTextures[_index].width, begin, 0.08f).setOnUpdateParam(hash).setOnComplete(OnStarComplete).setOnCompleteParam(hash);
			}
			);
		}
	}
	
	void UpdateWidth(float val, object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _tran = _hash["tranObj"] as Transform;
		if(_tran == null)
		{
			return;
		}
		_tran.GetComponent<UISprite>().width = (int)val;
	}
	
	void OnStarComplete(object hash)
	{
		Hashtable _hash = hash as Hashtable;
		Transform _tran = _hash["tranObj"] as Transform;
		if(_tran == null)
		{
			return;
		}	
		GameObject goEffect = EffectLibrary.GetInstance().ShowStarShineEffect(_tran.position);
		if(goEffect)
		{
			goEffect.transform.parent = _tran;
			goEffect.transform.localPosition = Vector3.zero;
			goEffect.transform.localScale = Vector3.one;
			goEffect.transform.localEulerAngles = Vector3.zero;
		}
	}
}
