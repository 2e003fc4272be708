/*
 * Gathers every TileContainerBase under this object once, in Awake. It exposes that array and a
 * spawner list that starts empty for other code to fill.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileContainerManager : MonoBehaviour
{
	#region Variables

	TileContainerBase[] _tileContainerList;

	List<TileContainerBase> _tileSpawnerList;

	public TileContainerBase[] tileContainerList
	{
		get { return _tileContainerList; }
	}

	public List<TileContainerBase> tileSpawnerList
	{
		get { return _tileSpawnerList; }
	}

	#endregion

	#region Awake

	void Awake()
	{
		// Components on inactive children are not included, because the default overload is used.
		_tileContainerList = GetComponentsInChildren<TileContainerBase>();
		_tileSpawnerList = new List<TileContainerBase>();
	}

	#endregion
}
