/*
 * Plain holder of public string fields for one app request; no logic.
 */
using UnityEngine;



public class AppRequestData{

	public string id;

	public string userId;

	public string nickName;

	public string data;

	public string msg;

	public string thumAddress;
}
