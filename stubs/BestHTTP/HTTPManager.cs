// Stand-in for BestHTTP: HTTPManager (settings, and OnUpdate, which runs the finished callbacks on the main thread).
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static readonly ConcurrentQueue<HTTPRequest> Finished = new ConcurrentQueue<HTTPRequest>();

        static HTTPManager()
        {
            MaxConnectionPerServer = 4;
            MaxConnectionIdleTime = TimeSpan.FromSeconds(30);
        }

        public static bool IsCachingDisabled { get; set; }

        public static bool IsCookiesEnabled { get; set; }

        public static TimeSpan MaxConnectionIdleTime { get; set; }

        public static byte MaxConnectionPerServer { get; set; }

        internal static void Enqueue(HTTPRequest request)
        {
            Finished.Enqueue(request);
        }

        /// <summary>Calls the callbacks of the requests that ended since the last call, in the order they ended.</summary>
        public static void OnUpdate()
        {
            HTTPRequest request;
            while (Finished.TryDequeue(out request))
            {
                try
                {
                    request.CallBack();
                }
                catch (Exception e)
                {
                    Debug.LogError("BestHTTP callback exception: " + e);
                }
            }
        }
    }
}
