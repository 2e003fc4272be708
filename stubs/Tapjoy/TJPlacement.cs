// Stand-in for the Tapjoy SDK: TapjoyUnity.TJPlacement and TJActionRequest (placements never load content).
using System;

namespace TapjoyUnity
{
    public class TJActionRequest
    {
    }

    public class TJPlacement
    {
        private readonly string _name;

        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
        public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

        private TJPlacement(string name)
        {
            _name = name;
        }

        public static TJPlacement CreatePlacement(string placementName)
        {
            return new TJPlacement(placementName);
        }

        public string GetName()
        {
            return _name;
        }

        /// <summary>Not connected: the request goes nowhere and no placement event follows.</summary>
        public void RequestContent()
        {
        }

        /// <summary>
        /// Fixed false; in the SDK it turns true once a request finds content.
        /// </summary>
        public bool IsContentAvailable()
        {
            return false;
        }

        public bool IsContentReady()
        {
            return false;
        }

        /// <summary>
        /// Shows nothing, unlike the SDK, which displays the content.
        /// </summary>
        public void ShowContent()
        {
        }
    }
}
