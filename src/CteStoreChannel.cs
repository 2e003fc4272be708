/*
 * Sends purchases to a static Java pay class on Android. Init binds the class and, when given a
 * non-empty app key, uses it as the channel id. Pay reads the product's fee code and price from
 * the item system and sends them with a time-based order id.
 */
using UnityEngine;
using System;

public class CteStoreChannel : ChannelBase {
	private AndroidJavaClass jc;
	
	private string _appId = "YOUR_CTE_APP_ID";
	private string _channelId = "00";
	
	public CteStoreChannel()
	{
	}
	
	public override void Init(string _appId, string _appKey)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			jc = new AndroidJavaClass("com.company.ctepay.CtePayActivity");
			if (!string.IsNullOrEmpty(_appKey))
			{
				_channelId = _appKey;
				Debug.Log("Channel id : " + _channelId);
			}
		}
	}
	
	public override void Pay(string _productId)
	{
		if (Application.platform == RuntimePlatform.Android && jc != null)
		{
			string feeUrl = GameManager.Instance().ItemSystem.GetPurchaseMarkById(_productId);
			string price = GameManager.Instance().ItemSystem.GetPurchasePropertyById(_productId).price.ToString();
			// Packs day, hour, minute, second and tenths of a second into separate digit ranges.
			// For example, day 5 at 14:07:32.450 gives 50000000 + 1400000 + 7000 + 320 + 4 =
			// 51407324.
			int id = DateTime.Now.Millisecond / 100 + DateTime.Now.Second * 10 + DateTime.Now.Minute * 1000 + DateTime.Now.Hour * 100000 + DateTime.Now.Day * 10000000;
			jc.CallStatic("Pay", new object[] { _appId, _productId, id.ToString(), _channelId, feeUrl, price });
		}
	}
	
	public override void MoreApp()
	{
	}
}
