/*
 * Displays one day of a daily gift calendar: the day number, the gift's icon and a highlight
 * sprite. SetGiftInfo turns the gift ID into an item type through the item system. It uses a fixed
 * gold icon for gold and otherwise the texture named in the item's properties. UpdateGiftButton
 * shows the highlight only for states other than DisEable and getGift, and can add a short scale
 * animation.
 */
using UnityEngine;

public class DailyGiftComponent : GameBaseComponent
{
    public bool isToday;
    public GiftInfoData dailyGiftData;
	public TextMeshProController _dayLabel;
	public UITexture _giftTexture;
    public UISprite _enableSprite;
    protected override void Awake()
    {
        base.Awake ();
    }
    public void SetGiftInfo(GiftInfoData _data)
    {
        dailyGiftData = _data;
        _dayLabel.text = _data.day.ToString();
        ItemType type = GameManager.Instance().ItemSystem.GetItemTypeByID(_data.giftData.giftID);
        if(type == ItemType.Gold)
        {
            Texture2D t = ConfigContext.Instance.GetTexture2D("Icon/Item/Gold");
            if (t != null)
            {
                _giftTexture.mainTexture = t;
            }
            return;
        }
        var tmpData = GameManager.Instance().ItemSystem.GetItemPropertyByType(type);
        // Missing item properties or a missing texture leave whatever texture was already shown.
        if(tmpData == null)
        {
            return;
        }
        Texture2D _texture = ConfigContext.Instance.GetTexture2D(tmpData.texture);
        if (_texture == null)
        {
            return;
        }
        _giftTexture.mainTexture = _texture;
    }
    public void SelectedDay(bool isSelect)
    {
    }
    public void UpdateGiftButton(GetGiftEnum tmpEnum,bool _isPlayCurve)
    {           
        if(tmpEnum == GetGiftEnum.DisEable)
            {
                _enableSprite.enabled = false;
            }
            else if(tmpEnum == GetGiftEnum.getGift)
            {
                _enableSprite.enabled = false;
            }
            else
            {
                _enableSprite.enabled = true;
                if(_isPlayCurve)
                {
                    // The scale curve plays on the highlight sprite's transform over 0.3 seconds
                    // using curve01.
                    CurveInfo _info;
                    _info = new CurveInfo();
                    _info.tranObj = _enableSprite.transform;
                    _info.timeObj = 0.3f;
                    _info.curveObj = CurveLibrary.Instance.curve01;
                    PlayCurveByScale(_info);
                }
            }
    }
}
