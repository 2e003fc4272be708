/*
 * Shows backpack items as entries in a table, keeps their counts current and orders stocked
 * entries before empty ones. InitBackpackItem spawns one entry per property, stores it in
 * _levelItemComponentList and hooks its click and drag events. The refresh methods read counts
 * from the game's item system, and SortItems reorders that shared list before repositioning the
 * table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BackpackComponent : GameBaseComponent {
	public UITable _backpackTable;

	public List<LevelItemComponent> _levelItemComponentList;

	protected override void Awake()
	{
		base.Awake();

		_levelItemComponentList = new List<LevelItemComponent>();
	}

	protected override void EventButtonGroup(GameObject go)
	{
		if(go == null) return;

		// Only clicks on entries this component spawned are handled; any other object is ignored.
		foreach(LevelItemComponent _comp in _levelItemComponentList)
		{
			if(_comp.gameObject == go)
			{
				AddItemHandle(go);

				break;
			}
		}
	}

	public void InitBackpackItem(List<ItemProperty> _list)
	{
		if(_list == null || _list.Count <= 0) return;

		// The prefab is loaded once and instantiated for each entry; repeated calls append further
		// entries rather than replacing the old ones.
		Transform _originBgItem = GameObjectUtil.LoadGameObject("Component/BagItemComponent");

		for(int _i = 0; _i < _list.Count; ++_i)
		{
			LevelItemComponent _bgItemComp = GameObjectUtil.InstantiateObject(_originBgItem).GetComponent<LevelItemComponent>();

			_bgItemComp.transform.parent = _backpackTable.transform;

			// Reparenting through transform.parent keeps the world scale, so the local scale is
			// reset to one under the table.
			_bgItemComp.transform.localScale = Vector3.one;

			_bgItemComp.UpdateComponent(_list[_i]);

			_levelItemComponentList.Add(_bgItemComp);

			UIEventListener.Get(_bgItemComp.gameObject).onClick += OnClickEvent;

			UIEventListener.Get(_bgItemComp.gameObject).onDrag += OnDragEvent;
		}

		SortItems(_levelItemComponentList);
	}

	private void AddItemHandle(GameObject go)
	{
		SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));
		
		LevelItemComponent _itemComp = go.GetComponent<LevelItemComponent>();
		
		WindowInfo _windowInfo = new WindowInfo();
		
		_windowInfo.parentPanel = UIPanelEnum.BackpackPanel;
		
		// A stocked item opens the use dialog; an empty one opens the buy dialog as a shop item
		// instead.
		if(_itemComp.ItemCount > 0)
		{
			_windowInfo.itemType = _itemComp.itemType;
			
			PanelController.DisplayPanel(UIPanelEnum.SureUsePanel, _windowInfo);
			
			return;
		}

		_windowInfo.shopTypeEnum = ShopTypeEnum.Item;
		
		_windowInfo.itemType = _itemComp.itemType;
		
		PanelController.DisplayPanel(UIPanelEnum.SureBuyPanel, _windowInfo);
	}

	public void RefreshAllGameItem()
	{
		for(int _i = 0; _i < _levelItemComponentList.Count; ++_i)
		{
			// Counts are updated but the list is not re-sorted; call ToSortItems afterwards to
			// move emptied entries to the end.
			_levelItemComponentList[_i].ItemCount = GameManager.Instance().ItemSystem.GetItemCount(_levelItemComponentList[_i].itemType);
		}
	}

	public void RefreshGameItem(object obj)
	{
		if(obj == null) return;

		// obj must hold a boxed int, and only the first entry of that type is updated.
		ItemType _type = (ItemType)((int)obj);

		for(int _i = 0; _i < _levelItemComponentList.Count; ++_i)
		{
			if( _levelItemComponentList[_i].itemType == _type)
			{
				_levelItemComponentList[_i].ItemCount = GameManager.Instance().ItemSystem.GetItemCount(_type);

				break;
			}
		}
	}

	public void ToSortItems()
	{
		if(_levelItemComponentList == null || _levelItemComponentList.Count <= 0) return;

		SortItems(_levelItemComponentList);
	}

	private void SortItems(List<LevelItemComponent> _compList)
	{
		if(_compList == null || _compList.Count <= 0) return;

		// Splits entries by count while keeping their order, e.g. counts 2, 0, 5 end up ordered 2,
		// 5, 0 and named BackItemComponent0, BackItemComponent1, LevelItemComponent2.
		List<LevelItemComponent> _tempList = new List<LevelItemComponent>();

		for(int _i = 0; _i < _compList.Count; ++_i)
		{
			if(_compList[_i].ItemCount <= 0) _tempList.Add(_compList[_i]);
		}

		for(int _i = 0; _i < _tempList.Count; ++_i)
		{
			for(int j = 0; j < _compList.Count; ++j)
			{
				if(_tempList[_i].itemType == _compList[j].itemType)
				{
					_compList.Remove(_compList[j]);
				}
			}
		}

		for(int _i = 0; _i < _compList.Count; ++_i)
		{
			_compList[_i].name = "BackItemComponent" + _i;
		}

		for(int _i = 0; _i < _tempList.Count; ++_i)
		{
			_compList.Add(_tempList[_i]);

			_compList[_compList.Count - 1].name = "LevelItemComponent" + (_compList.Count - 1);
		}

		_backpackTable.Reposition();
	}
}
