// Stand-in for the Tapjoy SDK: TapjoyUnity.Tapjoy (never connects; connect and tracking calls log one line each).
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;
        public static event Action OnOffersResponse;
        public static event Action<string> OnOffersResponseFailure;
        public static event Action OnVideoStart;
        public static event Action OnVideoComplete;
        public static event Action<string> OnVideoError;
        public static event Action<string, int> OnSpendCurrencyResponse;
        public static event Action<string> OnSpendCurrencyResponseFailure;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;
        public static event Action<string, int> OnEarnedCurrency;

        public static bool IsConnected
        {
            // Fixed false; the SDK reports whether Connect succeeded.
            get { return false; }
        }

        /// <summary>No service to reach: no connect event follows.</summary>
        public static void Connect()
        {
            Debug.Log("Tapjoy.Connect");
        }

        public static void ShowOffers()
        {
        }

        /// <summary>
        /// Sends no request, so OnGetCurrencyBalanceResponse never fires, unlike the SDK.
        /// </summary>
        public static void GetCurrencyBalance()
        {
        }

        /// <summary>
        /// Spends nothing and raises no spend response event, unlike the SDK.
        /// </summary>
        public static void SpendCurrency(int amount)
        {
        }

        public static void SetUserLevel(int userLevel)
        {
        }

        public static void TrackEvent(string category, string name, long value)
        {
            Debug.Log("Tapjoy.TrackEvent " + category + " | " + name + " | " + value);
        }

        public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value)
        {
            Debug.Log("Tapjoy.TrackEvent " + category + " | " + name + " | " + parameter1 + " | " + parameter2 + " | " + value);
        }

        public static void TrackPurchase(string productId, string currencyCode, double productPrice)
        {
            Debug.Log("Tapjoy.TrackPurchase " + productId + " | " + currencyCode + " | " + productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
