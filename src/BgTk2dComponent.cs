/*
 * Alternates two ambient map effects, the pugongyingEffect and liuXuEffect pair and the
 * birdEffect, and toggles two flag objects. Turning an effect set on stops it, parents it under
 * the given map transform and waits four seconds. It then moves the set to its own parent at the
 * origin and plays it. After each fifteen seconds of play, OnCurrentActiveTrueComplete flips a
 * coin to swap to the other set or keep waiting. LeanTween value tweens on this gameObject serve
 * only as timers, so cancelling them keeps one timer chain alive, while _mapParent and isBirdPlay
 * carry the current parent and set between callbacks.
 */
using UnityEngine;

public class BgTk2dComponent : MonoBehaviour
{
    public tk2dSprite bg;
    public GameObject flag01;
    public GameObject flag02;
    public Transform pugongyingParent;
    public Transform birdParent;
    //地图蒲公英特效
    public ParticleSystem pugongyingEffect;
    //地图柳絮特效
    public ParticleSystem liuXuEffect;
    //地图鸟特效
    public ParticleSystem birdEffect;
    //判断是DuGongYing播放还是bird播放
    public bool isBirdPlay;

    private Transform _mapParent;

    /// <summary>
    /// 设置两个flag的value值
    /// </summary>
    public void SetFlagEnable(bool _flag01Value, bool _flag02Value)
    {
        // Both flags must be assigned; if either is missing, neither changes.
        if (flag01 != null && flag02 != null)
        {
            flag01.SetActive(_flag01Value);
            flag02.SetActive(_flag02Value);
        }
    }

    /// <summary>
    /// 设置flag01的位置
    /// </summary>
    public void SetFlag01Pos(Vector3 _value)
    {
        if (flag01 != null)
        {
            flag01.transform.localPosition = _value;
        }
    }

    /// <summary>
    /// 设置flag02的位置
    /// </summary>
    public void SetFlag02Pos(Vector3 _value)
    {
        if (flag02 != null)
        {
            flag02.transform.localPosition = _value;
        }
    }

    /// <summary>
    /// 设置PuGongYing的特效显示隐藏
    /// </summary>
    public void SetPuGongYingEffectActive(bool _isActive, Transform _parent)
    {
        if (pugongyingEffect != null && liuXuEffect != null)
        {
            this._mapParent = _parent;
            // Cancelling any pending timer stops an earlier wait or play cycle from firing its
            // callback into the new one.
            if(LeanTween.isTweening(gameObject))
            {
                LeanTween.cancel(gameObject);
            }
            if (_isActive)
            {
                isBirdPlay = false;
                pugongyingEffect.transform.parent = _parent;
                pugongyingEffect.Stop();
                liuXuEffect.transform.parent = _parent;
                liuXuEffect.Stop();
                // The tween's values are ignored; it only delays the play callback by four
                // seconds.
                LeanTween.value(gameObject, OnValueUpdate, 0f, 1f, 4f).setOnComplete(OnPuGongYingActiveTrueComplete);
            }
            else
            {
                pugongyingEffect.transform.parent = _parent;
                pugongyingEffect.Stop();
                liuXuEffect.transform.parent = _parent;
                liuXuEffect.Stop();
            }
        }
    }

    /// <summary>
    /// Empty update callback needed by LeanTween.value; the tweens are used only for their
    /// completion callbacks.
    /// </summary>
    private void OnValueUpdate(float value)
    {

    }
    void OnPuGongYingActiveTrueComplete()
    {
        // Moves both effects off the map parent onto their own anchor at its origin before playing
        // them.
        pugongyingEffect.transform.parent = pugongyingParent;
        pugongyingEffect.transform.localPosition = Vector3.zero;
        liuXuEffect.transform.parent = pugongyingParent;
        liuXuEffect.transform.localPosition = Vector3.zero;
        liuXuEffect.Play();
        pugongyingEffect.Play();
        LeanTween.value(gameObject, OnValueUpdate, 0f, 1f, 15f).setOnComplete(OnCurrentActiveTrueComplete);
    }

    /// <summary>
    /// 设置Bird特效显示隐藏
    /// </summary>
    public void SetBirdEffectActive(bool _isActive, Transform _parent)
    {
        if (birdEffect != null)
        {
            this._mapParent = _parent;
            if(LeanTween.isTweening(gameObject))//判断自身有没有tween在运行
            {
                LeanTween.cancel(gameObject);
            }
            if (_isActive)
            {
                isBirdPlay = true;
                birdEffect.transform.parent = _parent;
                birdEffect.Stop();
				LeanTween.value(gameObject, OnValueUpdate, 0f, 1f, 4f).setOnComplete( OnBirdActiveTrueComplete );
            }
            else
            {
                birdEffect.transform.parent = _parent;
                birdEffect.Stop();
            }
        }
    }

    void OnBirdActiveTrueComplete()
    {
        birdEffect.transform.parent = birdParent;
        birdEffect.transform.localPosition = Vector3.zero;
        birdEffect.Play();
        LeanTween.value(gameObject, OnValueUpdate, 0f, 1f, 15f).setOnComplete(OnCurrentActiveTrueComplete);
    }

    void OnCurrentActiveTrueComplete()
    {
        //随机生成0或1
        int _tempIndex = UnityEngine.Random.Range(0, 2);
        // Each fifteen second check swaps sets with even odds: 1 while the pugongying set plays
        // switches to birds, and 0 while birds play switches back. The other two outcomes restart
        // the wait.
        if (_tempIndex == 1 && !isBirdPlay)    //如果等于1，并且不是bird播放
        {
            SetPuGongYingEffectActive(false, _mapParent);
            SetBirdEffectActive(true, _mapParent);
        }
        else if (_tempIndex == 0  && isBirdPlay)//翻转过来，如果bird播放
        {
            SetBirdEffectActive(false, _mapParent);
            SetPuGongYingEffectActive(true, _mapParent);
        }
        else
        {
            LeanTween.value(gameObject, OnValueUpdate, 0f, 1f, 15f).setOnComplete(OnCurrentActiveTrueComplete);
        }
    }

}
