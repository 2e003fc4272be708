/*
 * Runs store rating prompts through the UniRate singleton. The constructor picks the store market
 * from the current game config. RateMe stores the caller's callback, subscribes three
 * user-response handlers and then calls LogEvent. Whichever handler fires removes all three
 * subscriptions before reporting RATED, REMIND or DECLINED.
 */
using System;
using System.Linq;
using UnityEngine;

public class RateMeUniversal : RateMeBase
{
    /// <summary>
    /// Overwritten by each RateMe call and read by whichever response handler runs.
    /// </summary>
    private Action<RateMeResultEnum> rateMeCallback = null;

    //	 Cached game config controller components.
    private GameConfigManager currentGameConfigManager = null;

    public RateMeUniversal()
    {
        //	 Choose the UniRate market type from the current game config.
        if (GetGameConfigManager() != null)
        {
            // Only these three configs select GooglePlay; any other value selects AmazonAppstore.
            // With no config manager, marketType keeps its existing value.
            if (GetGameConfigManager().currentConfigName == GameConfigEnum.Android
                || GetGameConfigManager().currentConfigName == GameConfigEnum.TelleRenGooglePlay
                || GetGameConfigManager().currentConfigName == GameConfigEnum.QuataNexGooglePlay)
            {
                UniRate.Instance.marketType = UniRateMarketType.GooglePlay;
            }
            else
            {
                UniRate.Instance.marketType = UniRateMarketType.AmazonAppstore;
            }
        }
    }

    public override void RateMe(Action<RateMeResultEnum> callback)
    {
        rateMeCallback = callback;
        // Handlers are attached before LogEvent so any response it leads to is observed.
        RegisterEvent();
        UniRate.Instance.LogEvent(true);
    }

    public override bool IsAbleToRate()
    {
        // False once the user has rated or declined in the current version, otherwise true.
        if (UniRate.Instance.ratedThisVersion || UniRate.Instance.declinedThisVersion)
        {
            return false;
        }
        return true;
    }

    private void OnUserRated()
    {
        UnregisterEvent();
        if (rateMeCallback != null)
        {
            rateMeCallback(RateMeResultEnum.RATED);
        }
    }

    private void OnUserLater()
    {
        UnregisterEvent();
        if (rateMeCallback != null)
        {
            rateMeCallback(RateMeResultEnum.REMIND);
        }
        // Reset runs after the callback, so the callback still sees UniRate's state from before
        // the reset.
        UniRate.Instance.Reset();
    }

    private void OnUserDeclined()
    {
        UnregisterEvent();
        if (rateMeCallback != null)
        {
            rateMeCallback(RateMeResultEnum.DECLINED);
        }
    }

    private void RegisterEvent()
    {
        UniRate.Instance.OnUserAttemptToRate += OnUserRated;
        UniRate.Instance.OnUserWantReminderToRate += OnUserLater;
        UniRate.Instance.OnUserDeclinedToRate += OnUserDeclined;
    }

    /// <summary>
    /// Removing a delegate that is not subscribed leaves the event unchanged.
    /// </summary>
    private void UnregisterEvent()
    {
        UniRate.Instance.OnUserAttemptToRate -= OnUserRated;
        UniRate.Instance.OnUserWantReminderToRate -= OnUserLater;
        UniRate.Instance.OnUserDeclinedToRate -= OnUserDeclined;
    }

    private GameConfigManager GetGameConfigManager()
    {
        // A null result is not cached, so the lookup is retried on the next call.
        if (currentGameConfigManager == null)
        {
            if (Application.isPlaying)
            {
                currentGameConfigManager = GameConfigManager.Instance;
            }
            else
            {
                currentGameConfigManager = GameObjectUtil.FindObjectByType<GameConfigManager>(); 
            }
        }
        return currentGameConfigManager;
    }
}
