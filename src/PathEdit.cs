/*
 * Moves child transforms of _path and _lastPath into a repeating layout. Children named with
 * "point" or "control" are collected, and each group of four gets fixed x/y offsets, with y raised
 * by _pointDistance (493) for each finished group. Control children are split into "down" and "up"
 * lists by the number in their name prefix, and each list has its own offset table. The index
 * fields count finished groups and are never reset, so each call carries on from the count left by
 * the previous call.
 */
using UnityEngine;

using System.Collections.Generic;

public class PathEdit : MonoBehaviour {
	public Transform _path;
	private int _index01;
	private int _index02;
	private int _index03;
	private int _index04;
	
	public List<Transform> _pointList = new List<Transform>();
	public List<Transform> _controlDownList = new List<Transform>();
	public List<Transform> _controlUpList = new List<Transform>();
	
	public Transform _lastPath;
	private int _index05;
	private int _index06;
	private int _index07;
	private int _index08;
	
	public List<Transform> _lastPointList = new List<Transform>();
	public List<Transform> _lastControlDownList = new List<Transform>();
	public List<Transform> _lastControlUpList = new List<Transform>();
	
	/// <summary>
	/// Vertical distance between one group of four and the next.
	/// </summary>
	private float _pointDistance = 493.0f;

	void Update () {
	}
	
	private void SetPointInParent(){
		_pointList.Clear();
		Transform[] trans = _path.GetComponentsInChildren<Transform>();
		foreach(Transform tran in trans){
			// The first two points of "path0" keep their positions and are left out of the layout.
			if(tran.name.Contains("point") && tran.name != "path0-point0" && tran.name != "path0-point1"){
				_pointList.Add(tran);
			}
		}
		for(int i= 0; i < _pointList.Count; i ++){
			if(i % 4 == 0){
				// Group slots follow i % 4. On a first call, i = 5 is slot 1 of group 1, so y =
				// -60 + 493 = 433.
				_pointList[i].localPosition = new Vector3(55f, -167 + _pointDistance * _index01, 0);
			}else if(i % 4 == 1){
				_pointList[i].localPosition = new Vector3(-86f, -60 + _pointDistance * _index01, 0);
			}else if(i % 4 == 2){
				_pointList[i].localPosition = new Vector3(60f, 90 + _pointDistance * _index01, 0);
			}else if(i % 4 == 3){
				_pointList[i].localPosition = new Vector3(-75f, 190 + _pointDistance * _index01, 0);
				// The group counter goes up only after slot 3, so a group of fewer than four items
				// does not raise the next call's base.
				_index01++;
			}
		}
	}
	/// <summary>
	/// Sets the control in parent.
	/// </summary>
	private void SetControlInParent(){
		_controlDownList.Clear();
		_controlUpList.Clear();
		Transform[] trans = _path.GetComponentsInChildren<Transform>();
		foreach(Transform tran in trans){
			if(tran.name.Contains("control") && tran.name != "path0-control0" && tran.name != "path0-control1"){
				_controlDownList.Add(tran);
			}
		}
		if(_controlDownList == null || _controlDownList.Count <= 0){
			return;
		}
		// Needs at least two matches, since index 1 must exist. After that removal, index 0 is
		// still the first match, and it moves to the up list.
		_controlDownList.RemoveAt(1);
		_controlUpList.Add(_controlDownList[0]);
		_controlDownList.RemoveAt(0);
		_index02 = 2;		
		for(int i = 0; i < _controlDownList.Count; i ++){
			string str = _controlDownList[i].name;
			string[] arrs = str.Split(char.Parse("-"));
			// Takes the number between the first four characters and the first '-':
			// "path3-control1" gives "3". Other name shapes make int.Parse throw.
			str = arrs[0].Substring(4);
			// The first control found for path2, then path3 and so on moves to the up list; the
			// rest stay down.
			if(int.Parse(str) == _index02){
				_index02 ++;
				_controlUpList.Add(_controlDownList[i]);
				_controlDownList.Remove(_controlDownList[i]);
			}
		}
		SetControlDownPos(_controlDownList);
		SetControlUpPos(_controlUpList);
	}
	
	private void SetControlDownPos(List<Transform> _tranList){
		if(_tranList == null || _tranList.Count <= 0){
			return;
		}
		for(int i = 0; i < _tranList.Count; i ++){
			if(i % 4 == 0){
				// Down controls sit near x = 0, in the same four-slot pattern as the points.
				_tranList[i].localPosition = new Vector3(6f, -162 + _pointDistance * _index03, 0);
			}else if(i % 4 == 1){
				_tranList[i].localPosition = new Vector3(-14f, -40 + _pointDistance * _index03, 0);
			}else if(i % 4 == 2){
				_tranList[i].localPosition = new Vector3(26f, 95 + _pointDistance * _index03, 0);
			}else if(i % 4 == 3){
				_tranList[i].localPosition = new Vector3(5f, 220 + _pointDistance * _index03, 0);
				_index03 ++;
			}	
		}
	}
		
	private void SetControlUpPos(List<Transform> _tranList){
		if(_tranList == null || _tranList.Count <= 0){
			return;
		}
		for(int i = 0; i < _tranList.Count; i ++){
			if(i % 4 == 0){
				// Up controls swing between x = -70 and x = 70 in each group of four.
				_tranList[i].localPosition = new Vector3(45, -220 + _pointDistance * _index04, 0);
			}else if(i % 4 == 1){
				_tranList[i].localPosition = new Vector3(-50, -125 + _pointDistance * _index04, 0);
			}else if(i % 4 == 2){
				_tranList[i].localPosition = new Vector3(70, 20 + _pointDistance * _index04, 0);
			}else if(i % 4 == 3){
				_tranList[i].localPosition = new Vector3(-70, 135 + _pointDistance * _index04, 0);
				_index04 ++;
			}	
		}
	}
	
	/// <summary>
	/// Unlike SetPointInParent, no path0 names are excluded, and the slot offsets start higher.
	/// </summary>
	private void SetLastPointInParent(){
		_lastPointList.Clear();
		Transform[] trans = _lastPath.GetComponentsInChildren<Transform>();
		foreach(Transform tran in trans){
			if(tran.name.Contains("point")){
				_lastPointList.Add(tran);
			}
		}		
		for(int i= 0; i < _lastPointList.Count; i ++){
			if(i % 4 == 0){
				_lastPointList[i].localPosition = new Vector3(60f, 90 + _pointDistance * _index05, 0);
			}else if(i % 4 == 1){
				_lastPointList[i].localPosition = new Vector3(-75f, 190 + _pointDistance * _index05, 0);
			}else if(i % 4 == 2){
				_lastPointList[i].localPosition = new Vector3(55f, 326 + _pointDistance * _index05, 0);
			}else if(i % 4 == 3){
				_lastPointList[i].localPosition = new Vector3(-86f, 433 + _pointDistance * _index05, 0);
				_index05++;
			}
		}
	}
	private void SetLastControlInParent(){
		_lastControlDownList.Clear();
		_lastControlUpList.Clear();
		Transform[] trans = _lastPath.GetComponentsInChildren<Transform>();
		foreach(Transform tran in trans){
			if(tran.name.Contains("control")){
				_lastControlDownList.Add(tran);
			}
		}
		if(_lastControlDownList == null || _lastControlDownList.Count <= 0){
			return;
		}
		// The number match starts at 0 here, and no entries are removed first.
		_index06 = 0;		
		for(int i = 0; i < _lastControlDownList.Count; i ++){
			string str = _lastControlDownList[i].name;
			string[] arrs = str.Split(char.Parse("-"));
			str = arrs[0].Substring(4);
			if(int.Parse(str) == _index06){
				_index06 ++;
				_lastControlUpList.Add(_lastControlDownList[i]);
				_lastControlDownList.Remove(_lastControlDownList[i]);
			}
		}
		SetLastControlDownPos(_lastControlDownList);
		SetLastControlUpPos(_lastControlUpList);
	}
	private void SetLastControlDownPos(List<Transform> _tranList){
		if(_tranList == null || _tranList.Count <= 0){
			return;
		}
		for(int i = 0; i < _tranList.Count; i ++){
			if(i % 4 == 0){
				// Slots 0 and 1 repeat the offsets of down slots 2 and 3 in SetControlDownPos.
				_tranList[i].localPosition = new Vector3(26, 95 + _pointDistance * _index07, 0);
			}else if(i % 4 == 1){
				_tranList[i].localPosition = new Vector3(5, 220 + _pointDistance * _index07, 0);
			}else if(i % 4 == 2){
				_tranList[i].localPosition = new Vector3(6, 331 + _pointDistance * _index07, 0);
			}else if(i % 4 == 3){
				_tranList[i].localPosition = new Vector3(-14, 453 + _pointDistance * _index07, 0);
				_index07 ++;
			}	
		}
	}
	private void SetLastControlUpPos(List<Transform> _tranList){
		if(_tranList == null || _tranList.Count <= 0){
			return;
		}
		for(int i = 0; i < _tranList.Count; i ++){
			if(i % 4 == 0){
				// Slot 0 repeats up slot 3 of SetControlUpPos.
				_tranList[i].localPosition = new Vector3(-70, 135 + _pointDistance * _index08, 0);
			}else if(i % 4 == 1){
				_tranList[i].localPosition = new Vector3(45, 273 + _pointDistance * _index08, 0);
			}else if(i % 4 == 2){
				_tranList[i].localPosition = new Vector3(-50, 368 + _pointDistance * _index08, 0);
			}else if(i % 4 == 3){
				_tranList[i].localPosition = new Vector3(70, 513 + _pointDistance * _index08, 0);
				_index08 ++;
			}	
		}
	}
}
