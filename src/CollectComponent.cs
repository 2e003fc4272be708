/*
 * Shows one collectible goal as an item sprite named after its ItemTypeEnum value plus a count
 * label. SetCount records the target count, and UpdateCount displays how many remain after a
 * collected amount without changing the stored target. OnlyShowSprite switches between a look with
 * the label and background and a look with only the sprite over the collection background.
 */
using UnityEngine;

public class CollectComponent : GameBaseComponent
{
    public ItemTypeEnum typeEnum;
    int _collCount = 0;
    public UISprite _collSprite;
    public UISprite _background;
    public UISprite _collBg;
    public TextMeshProController _collLabel;
    protected override void Awake()
    {
        base.Awake();
    }
    public void UpdateSprite(ItemTypeEnum type)
    {
        // _None_ is ignored, so the previous type and sprite stay in place.
        if(type == ItemTypeEnum._None_)
        {
            return;
        }
        typeEnum = type;
        _collSprite.spriteName = type.ToString();
    }
    public void SetCollectSize(int size)
    {
        _collSprite.height = size;
        _collSprite.width = size;
    }
    public void SetSize(int size)
    {
        _collSprite.height = size;
        _collSprite.width = size;
    }
    public void SetSpriteDepth(int a)
    {
        _collSprite.depth = a;
    }
    public void SetCount(int count)
    {
        if( count < 0 )
            {
                    return;
        }
        _collLabel.text = count.ToString ();
        _collCount = count;
    }
    public void LabelEnabled(bool enabled)
    {
        if(_collLabel == null) return;
        _collLabel.enabled = enabled;
    }
    public void UpdateCount(int count)
    {
        if(count <= 0)
        {
            return;
        }
        if(_collCount <= 0)return;
        // With a stored count of 10, UpdateCount(3) shows 7 and UpdateCount(12) is clamped to show
        // 0, while _collCount stays 10.
        count = _collCount - count;
        if(count <= 0)
        {
            count = 0;
        }
        _collLabel.text = count.ToString();
    }
    public void OnlyShowSprite(bool isShow)
    {
        if(isShow)
        {
            LabelEnabled(false);
            // A missing background ends the method early, so _collBg is left unchanged as well.
            if(_background == null)
            {
                return;
            }
            _background.enabled = false;
            if(_collBg == null)
            {
                return;
            }
            _collBg.enabled = true;
        }else
        {
            LabelEnabled(true);
            if(_background == null)
            {
                return;
            }
            _background.enabled = true;
            if(_collBg == null)
            {
                return;
            }
            _collBg.enabled = false;
        }
    }
}
