/*
 * Lists the level gifts held in TileGameManager.levelgiftList. Open scales the panel in, reveals
 * the label after 0.5 s and adds one tile per gift to a table. The close button hides the panel
 * and returns to the map only if the panel was opened from it. Close destroys the tiles, so each
 * Open builds a fresh list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftPanel : GameBasePanel
{
    public Transform _closeButton;

    public UITable _giftTable;
    public TextMeshProController _giftLabel;

    private List<LevelItemComponent> _levelGiftComponentList;

    /// <summary>
    /// Starts as a new instance so CloseHandle can read parentPanel; Open replaces it with the info
    /// it receives.
    /// </summary>
    private WindowInfo _winInfo = new WindowInfo();
    protected override void Awake()
    {
        base.Awake();
        _levelGiftComponentList = new List<LevelItemComponent>();
        UIEventListener.Get(_closeButton.gameObject).onClick += this.OnClickEvent;
        UIEventListener.Get(_closeButton.gameObject).onDrag += this.OnDragEvent;

        // The label stays hidden until the 0.5 s scale-in animation has finished.
        _giftLabel.IsOpen = false;
    }

    protected override void EventButtonGroup(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        if (_closeButton.gameObject == go)
        {
            if (!canClickOrDrag)
            {
                return;
            }
            canClickOrDrag = false;
            CloseHandle(go);
        }
    }

    public override void Open(WindowInfo info)
    {
        base.Open(info);

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Windows"));
        _winInfo = info;
        CurveInfo curveInfo = new CurveInfo();
        curveInfo.tranObj = _transform;
        curveInfo.curveObj = CurveLibrary.Instance.curve05;
        curveInfo.timeObj = 0.5f;
        PlayCurveByScale(curveInfo);
        

        _giftLabel.IsOpen = false;
        ScheduledTaskManager.main.WaitFor(0.5f).Then(() =>
        {
            // Guards against the label being destroyed before the delayed call runs.
            if (_giftLabel != null)
            {
                _giftLabel.IsOpen = true;
            }
        });

        ShowGift();
    }

    private void ShowGift() 
    {
        // A null or empty gift list creates no tiles and skips the reposition.
        if (TileGameManager.Instance.levelgiftList == null || TileGameManager.Instance.levelgiftList.Count <= 0)
        {
            return;
        }
        Transform _cachedObj = GameObjectUtil.LoadGameObject("Component/LevelGiftShowComponent");
        
        foreach (ItemProperty _data in TileGameManager.Instance.levelgiftList)
        {
            LevelItemComponent _com = GameObjectUtil.InstantiateObject(_cachedObj).GetComponent<LevelItemComponent>();
            _com.transform.parent = _giftTable.transform;
            _com.transform.localScale = Vector3.one;
            _com.SetGiftInfo(_data);
            _levelGiftComponentList.Add(_com);
        }

        ScheduledTaskManager.main.WaitFor(0.15f).Then(() =>
        {
            _giftTable.Reposition();
        });
    }
    private void CloseHandle(GameObject go)
    {
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("Button"));

        PanelController.HidePanel(UIPanelEnum.GiftPanel);


        // Returns to the map only when the map opened this panel; otherwise the panel just hides.
        if (_winInfo.parentPanel == UIPanelEnum.MapPanel)
        {
            WindowInfo windowInfo = new WindowInfo();
            windowInfo.parentPanel = UIPanelEnum.GiftPanel;
            PanelController.DisplayPanel(UIPanelEnum.MapPanel, windowInfo);
        }
    }

    /// <summary>
    /// Destroys each tile's GameObject, then empties the list passed in.
    /// </summary>
    private void ClearLevelGiftItems(List<LevelItemComponent> _Com)
    {
        for (int i = 0; i < _Com.Count; i++)
        {
            DestroyObject(_Com[i].gameObject);
        }

        _Com.Clear();
    }

    public override void Close()
    {
        ClearLevelGiftItems(_levelGiftComponentList);
        base.Close();
    }
}
