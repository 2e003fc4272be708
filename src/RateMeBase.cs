/*
 * Contract for store rating prompts: availability check plus asynchronous result callback.
 */
using System;

public abstract class RateMeBase
{
    public abstract void RateMe(Action<RateMeResultEnum> callback);
    public abstract bool IsAbleToRate();
}
