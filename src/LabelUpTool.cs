/*
 * Animates a health bar's fill amount and queues changes so they play one after another.
 * AddStateObj turns each change into a fraction of bloodCount and tweens the sprite fill with
 * LeanTween. While a tween runs, new values wait in addList, and the completion callback clears
 * isPlaying and starts the next one. AddToCurrentValueDir and ClearAngerInfo tween the same fill
 * directly, outside that queue. A separate label path (SpawnNewLabel, PlayCurve, Clear) takes text
 * labels from the object pool, scales and floats them, and returns them to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LabelUpTool : MonoBehaviour
{
    /// <summary>
    /// Labels taken from the pool, kept so Clear can return them.
    /// </summary>
    private List<UILabel> stateLabelObj = new List<UILabel>();
    /// <summary>
    /// Pending changes in arrival order; the first entry is started when the running tween ends.
    /// </summary>
    private List<float> addList = new List<float>();
    private UISprite hpBGSprite;
    private Transform parentPanel;
    public AnimationCurve scaleCurve;
    public AnimationCurve alphaCurve;
    public AnimationCurve moveCurve;
    private float scaleTime = 0.2f;
    private float moveTime = 0.15f;
    private int wiggetDepth = 25;
    /// <summary>
    /// Fill tween speed in health units per second: a change of 40 lasts 40 / 80 = 0.5 s.
    /// </summary>
    public float _moveSpeed = 80.0f;
    /// <summary>
    /// Divisor that turns a change into a fill fraction; each public AddStateObj call sets it, so
    /// queued values use the latest one.
    /// </summary>
    private float bloodCount;
    /// <summary>
    /// True while a fill tween runs; new values are queued instead of started.
    /// </summary>
    private bool isPlaying = false;

    //状态Obj处理类型，标签还是Sprite效果
    private enum StateObjEnum
    {
        None,
        LabelObj,
        SpriteObj
    }

    //获取标签与动画对象
    void Awake()
    {
        parentPanel = transform.FindChild("LabelParent");
        // Expects a BloodSprite child carrying the UISprite whose fill is animated.
        hpBGSprite = transform.GetComponentInChildren<BloodSprite>().GetComponent<UISprite>();
    }

    /// <summary>
    /// 开始时清空状态信息
    /// </summary>
    void Start()
    {
        Clear();
    }

    /// <summary>
    /// 血条比率值改变_加法_专门为血条一步变更嵌入动画库
    /// </summary>
    public void AddToCurrentValueDir(float _toValue, float _count, float _speed)
    {
        if (hpBGSprite != null)
        {
            // The target is clamped to 0..1, while the tween duration is _toValue minus the
            // current fill, divided by _speed.
            float _per = _toValue / _count;
            if (_per > 1.0f)
            {
                _per = 1.0f;
            }
            if (_per < 0.0f)
            {
                _per = 0.0f;
            }
            LeanTween.value(hpBGSprite.gameObject, UpdateBloodSprite, hpBGSprite.fillAmount, _per, Mathf.Abs((_toValue - hpBGSprite.fillAmount) / _speed));
        }
        else
        {
            Debug.LogError("null Hp Sprite!");
        }

    }

    /// <summary>
    /// 添加状态标签_入口
    /// </summary>
    public void AddStateObj(float stateValue, float _bloodCount)
    {
        bloodCount = _bloodCount;
        AddStateObj(StateObjEnum.LabelObj, stateValue, parentPanel);
    }

    /// <summary>
    /// 添加状态标签_入口
    /// </summary>
    private void AddStateObj(StateObjEnum stateObjEnum, float stateValue, Transform parentTrans)
    {

        if (stateObjEnum == StateObjEnum.None)
        {
            return;
        }

        if (isPlaying == false)
        {
            isPlaying = true;
            UpdateBloodValue(stateValue);
        }
        else
        {
            addList.Add(stateValue);
        }
    }

    /// <summary>
    /// 血条值改变
    /// </summary>
    private void UpdateBloodValue(float value)
    {
        // A zero change starts no tween, so the completion step runs here to reset isPlaying
        // and start the next queued item.
        if (value == 0.0f)
        {
            UpdateBloodComplete();
            return;
        }
        if (hpBGSprite != null)
        {
            // Example: fill 0.5, value -20 and bloodCount 100 give 0.3, tweened over 20 / 80 =
            // 0.25 s.
            float _per = hpBGSprite.fillAmount + value / bloodCount;
            if (_per > 1.0f)
            {
                _per = 1.0f;
            }
            if (_per < 0.0f)
            {
                _per = 0.0f;
            }
            LeanTween.value(hpBGSprite.gameObject, UpdateBloodSprite, hpBGSprite.fillAmount, _per, Mathf.Abs(value / _moveSpeed)).setOnComplete(UpdateBloodComplete);
        }
        else
        {
            Debug.LogError("null Hp Sprite!");
            // Clears the flag so the next AddStateObj call starts at once; values already in
            // addList stay queued.
            isPlaying = false;
        }


    }

    private void UpdateBloodSprite(float currentValue)
    {
        // LeanTween calls this on every tween step with the interpolated fill.
        hpBGSprite.fillAmount = currentValue;
    }

    private void UpdateBloodComplete()
    {
        isPlaying = false;
        if (addList != null && addList.Count > 0)
        {
            // Pops the head of the queue; going through AddStateObj sets isPlaying again before
            // the next tween.
            float nextValue = addList[0];
            addList.Remove(addList[0]);
            AddStateObj(StateObjEnum.LabelObj, nextValue, parentPanel);
        }
    }

    /// <summary>
    /// 动画方法
    /// </summary>
    private IEnumerator PlayCurve(Transform tranObj, StateObjEnum _stateObjEnum)
    {
        if (_stateObjEnum == StateObjEnum.None)
        {
            yield break;
        }
        float scaTime = 0.0f;
        //变大
        while (scaTime <= scaleTime)
        {
            // The loop runs while elapsed time is at most scaleTime, so its last frame evaluates
            // the curve slightly past 0.2 s.
            scaTime += Time.deltaTime;
            tranObj.localScale = new Vector3(scaleCurve.Evaluate(scaTime), scaleCurve.Evaluate(scaTime), 0);
            yield return null;
        }
        //暂停
        yield return new WaitForSeconds(0.4f);
        UILabel labelTmp = null;
        if (_stateObjEnum == StateObjEnum.LabelObj)
        {
            labelTmp = tranObj.GetComponent<UILabel>();
        }

        //往上走
        float tmpValue = 0.0f;
        while (tmpValue <= moveTime)
        {
            tmpValue += Time.deltaTime;
            if (_stateObjEnum == StateObjEnum.LabelObj)
            {
                labelTmp.alpha = alphaCurve.Evaluate(tmpValue);
            }

            // The curve value is scaled by 100 to give the upward offset in local units.
            tranObj.localPosition = new Vector3(0.0f, moveCurve.Evaluate(tmpValue) * 100, 0);
            yield return null;
        }
        //将标签归还到对象池
        ObjectPoolManager.Unspawn(tranObj);
        // Ends the busy state and starts the next queued value, as UpdateBloodComplete does.
        isPlaying = false;
        //检查待添加队列是否为空，如果有则继续添加
        if (addList != null && addList.Count > 0)
        {
            float nextValue = addList[0];
            addList.Remove(addList[0]);
            AddStateObj(StateObjEnum.LabelObj, nextValue, parentPanel);
        }
    }

    /// <summary>
    /// 创建新的标签对象
    /// </summary>
    private UILabel SpawnNewLabel(string stateString, Transform parentTrans)
    {
        Transform stateTrans = AssetLibrary.Instance.GetValueUpLabelPrefab();
        //从对象池取出并重新赋值
        UILabel labelTmp = ObjectPoolManager.Spawn(stateTrans).GetComponent<UILabel>();
        labelTmp.transform.parent = parentTrans;
        // Sets alpha, position and scale from the curves at time zero before the label is shown.
        labelTmp.alpha = alphaCurve.Evaluate(0.0f);
        labelTmp.transform.localPosition = new Vector3(0.0f, moveCurve.Evaluate(0.0f), 0);
        labelTmp.transform.localScale = new Vector3(moveCurve.Evaluate(0.0f), moveCurve.Evaluate(0.0f), 0f);
        // Names follow the tracked count, e.g. with two labels tracked the new one is "Label3".
        labelTmp.name = "Label" + (stateLabelObj.Count + 1);
        labelTmp.text = stateString;
        labelTmp.enabled = true;
        labelTmp.depth = wiggetDepth;
        stateLabelObj.Add(labelTmp);
        return labelTmp;
    }

    /// <summary>
    /// 状态标签清空
    /// </summary>
    private void Clear()
    {
        // Running PlayCurve coroutines are stopped first, so none touches a label after it is
        // returned to the pool.
        StopAllCoroutines();
        for (int i = 0; i < stateLabelObj.Count; i++)
        {
            ObjectPoolManager.Unspawn(stateLabelObj[i].transform);
        }
        stateLabelObj.Clear();
    }

    /// <summary>
    /// 清空怒气信息
    /// </summary>
    public float ClearAngerInfo()
    {
        float time = 0f;
        // Duration is the fill divided by 50, e.g. a full bar empties in 0.02 s; the value is
        // returned so callers can wait that long.
        time = Mathf.Abs(hpBGSprite.fillAmount / 50.0f);
        LeanTween.value(hpBGSprite.gameObject, UpdateBloodSprite, hpBGSprite.fillAmount, 0f, time);
        return time;
    }
}
