/*
 * Relays two animation stages to subscribers: OnAnimationIn raises OnAnimationInEvent, and
 * OnAnimationOut raises OnAnimationOutEvent, each skipped when nothing is subscribed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashRoot : MonoBehaviour
{
    public delegate void animationStageHandler();
    public event animationStageHandler OnAnimationInEvent;
    public event animationStageHandler OnAnimationOutEvent;

    public void OnAnimationIn()
    {
        if (null != OnAnimationInEvent)
            OnAnimationInEvent();
    }

    public void OnAnimationOut()
    {
        if (null != OnAnimationOutEvent)
            OnAnimationOutEvent();
    }
}
