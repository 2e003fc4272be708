/*
 * Lazily created singleton that forwards rate-me requests to the RateMeBase in the game config.
 * While the rater is null, each call fetches it again from configData, so config loaded after
 * construction is picked up.
 */
using System;

public class RateMeManager : ManagerBase {
    private RateMeBase rate;
    private static RateMeManager _instance;

    public RateMeManager()
    {
        rate = GetGameConfigManager().configData.rateMe;
    }

    public static RateMeManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new RateMeManager();
        }
        return _instance;
    }

	/// <summary>
	/// Returns false while no rater exists.
	/// </summary>
	public bool IsAbleToRate()
	{
		if (rate == null)
		{
			rate = GetGameConfigManager().configData.rateMe;
		}
		return rate != null && rate.IsAbleToRate();
	}

    /// <summary>
    /// With no rater, nothing happens and the callback is never invoked.
    /// </summary>
    public void RateMe(Action<RateMeResultEnum> rateCallback)
    {
        if (rate == null)
        {
            rate = GetGameConfigManager().configData.rateMe;
        }
        if (rate != null)
        {
            rate.RateMe(res =>
            {
                if (rateCallback != null)
                {
                    rateCallback(res);
                }
            });
        }
    }
}
