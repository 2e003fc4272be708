// Stand-in for UniRate: UniRate and UniRateMarketType (never shows a rate prompt, so no user answer follows).
using System;
using UnityEngine;

public enum UniRateMarketType
{
    GooglePlay,
    AmazonAppstore
}

public class UniRate
{
    public static readonly UniRate Instance = new UniRate();

    public UniRateMarketType marketType;

    public event Action OnUserAttemptToRate;
    public event Action OnUserDeclinedToRate;
    public event Action OnUserWantReminderToRate;

    public bool ratedThisVersion
    {
        get { return false; }
    }

    public bool declinedThisVersion
    {
        get { return false; }
    }

    /// <summary>Counts a significant event; with canPrompt true the real one may show its prompt. Here: one log line.</summary>
    public void LogEvent(bool canPrompt)
    {
        Debug.Log("UniRate.LogEvent(" + canPrompt + ")");
    }

    public void Reset()
    {
    }
}
