/*
 * Scrolls child cloud sprites along local x in an endless loop. CloudPosInfo pairs each sprite
 * with its starting x. Awake collects every child tk2dSprite not named BG and records that x, and
 * nothing moves until SetNewCloud is called. Each pass tweens a cloud to x = 10 and, on
 * completion, restarts it from x = -10.
 */
using UnityEngine;

public class CloudPosInfo {
	public tk2dSprite sprite;

	public float posX;
}

public class CloudMoveTk2dComponent : MonoBehaviour {
	
	
	
	#region Private Parameters
	/// <summary>
	/// 云的list
	/// </summary>
    private System.Collections.Generic.List<CloudPosInfo> cloud2dSpriteList = new System.Collections.Generic.List<CloudPosInfo>();
	/// <summary>
	/// 云的速度
	/// </summary>
	private float speed = 0.1f;
	#endregion
	
	#region Override Monobehaviour
	
	void Awake()
	{
		//获取组件上挂载的云的个数
		tk2dSprite[] _arraySprite = GetComponentsInChildren<tk2dSprite>();
		if(_arraySprite != null && _arraySprite.Length > 0)
		{
			foreach(tk2dSprite item in _arraySprite)
			{
				if(item.name!="BG")
				{
					CloudPosInfo _info = new CloudPosInfo();
					_info.sprite = item;
					cloud2dSpriteList.Add(_info);
				}
			}
		}
		//记录云的初始位置
		if(cloud2dSpriteList!=null && cloud2dSpriteList.Count>0)
		{
			foreach(var item in cloud2dSpriteList)
			{
				item.posX = item.sprite.transform.localPosition.x;
			}
		}
    }



	#endregion

	#region private method
	
	
    public void SetNewCloud()
	{
        if (cloud2dSpriteList != null && cloud2dSpriteList.Count > 0)
			foreach(var item in cloud2dSpriteList)
			{
				// Cancelling first lets SetNewCloud be called again without stacking tweens on the
				// same cloud.
				LeanTween.cancel(item.sprite.gameObject);
				CloudMove(item,true);
			}
	}
	
	/// <summary>
	/// 云移动
	/// </summary>
	/// <param name="_info">云的信息</param>
	/// <param name="_firstMove">是否第一次移动</param>
	private void CloudMove (CloudPosInfo _info,bool _firstMove)
	{
		//如果是第一次移动
		float _fromX;
		if(_firstMove)
		{
			_fromX = _info.posX;
		}
		else
		{
			_fromX = -10;
		}
		_info.sprite.transform.localPosition= new Vector3(_fromX,_info.sprite.transform.localPosition.y,_info.sprite.transform.localPosition.z);
		// The duration keeps the speed constant: from -10 a cloud travels 20 units in 20 / 0.1 =
		// 200 s, and from a recorded x of 2 it takes 80 s.
		LeanTween.moveLocalX(_info.sprite.gameObject,10,GetTime(_info.sprite.transform.localPosition.x)).setOnComplete(OnMoveFinished).setOnCompleteParam(_info);
	}
	
	/// <summary>
	/// 图片移动完成回调
	/// </summary>
	/// <param name="_obj"></param>
	private void OnMoveFinished( object _obj)
	{
		CloudPosInfo _info =(CloudPosInfo)_obj;
		CloudMove(_info,false);
	
	}
	
	/// <summary>
	/// 获取所要产生的对应的云的数量
	/// </summary>
	/// <returns>1个或多个</returns>
	private int GetRandomCount()
	{
		// Integer Random.Range excludes the upper bound, so this yields 1 to 5.
		int _random = Random.Range(1, 6);
		return _random;
	}
	/// <summary>
	/// 根据初始点位置，计算速度，根据当前移动速度计算某个点的时间（总距离10f）
	/// </summary>
	/// <returns>某个要移动方向位置点的时间</returns>
	/// <param name="_fromX">From x.</param>
	private float GetTime (float _fromX)
	{
		return ((10f-_fromX) / speed);
	}
	#endregion
}
