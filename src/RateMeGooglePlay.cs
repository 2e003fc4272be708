/*
 * Rating stub that always reports unavailable and whose RateMe never invokes the callback.
 */
using System;

public class RateMeGooglePlay : RateMeBase
{
    public RateMeGooglePlay()
    {
    }

    public override bool IsAbleToRate()
    {
        return false;
    }

    public override void RateMe(Action<RateMeResultEnum> callback)
    {
    }
}
