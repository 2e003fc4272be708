/*
 * Forwards game analytics to Tapjoy from a MonoBehaviour kept across scene loads. Money purchases
 * are sent through TrackPurchase with prices in CNY. Level, booster, push and video actions are
 * sent through TrackEvent. Instance stays null until the first Awake sets it.
 */
using UnityEngine;
using TapjoyUnity;
using UniShare;
using UniShare.Json;


public class StatisticsManager : MonoBehaviour
{
    private static StatisticsManager _instance;
    public static StatisticsManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            // A later copy does not replace the instance, but it is still marked DontDestroyOnLoad
            // and therefore persists as well.
            _instance = this;
        }
        DontDestroyOnLoad(this);
    }

    void InitStatistics()
    {
    }

    public void LogCoinsProductId(string productId,float price)
    {        
        // The float price is widened to double; for example, 6.0f is reported as 6 in CNY.
        TapjoyUnity.Tapjoy.TrackPurchase(productId, "CNY", (double)price);
    }

    public void LogBoosterPurchasedByMoney(string productId, float price)
    {
        TapjoyUnity.Tapjoy.TrackPurchase(productId, "CNY", (double)price);
    }

    public void LogLevelPlay(int levelId)
    {
        // The user level is set to 1 whatever levelId is; levelId is sent only as the event's
        // value.
        Tapjoy.SetUserLevel(1);
        Tapjoy.TrackEvent("Game Level", "Level Played", levelId); 
    }

    public void LogBoosterConsumed(string boosterId)
    {
        Tapjoy.TrackEvent("Booster Category", "Booster Consumed", boosterId, null, 0);  
    }


    public void LogBoosterPurchasedByCoins(string productId, float price)
    {
        // The price parameter is not sent; only the product id goes out as the event label.
        Tapjoy.TrackEvent("Booster Category", "Booster Purchased By Coins", productId, null, 0);  
    }

    public void LogPushClicked(string pushId)
    {
        Tapjoy.TrackEvent("Game System", "Push Notification", pushId, null, 0);  
    }

    public void LogVideoClick()
    {
        Tapjoy.TrackEvent("Game System", "Video Click", "Click",null, 0);  
    }

    public void LogEventOfferwallClick()
    {
    }
}
