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

        private static int _inFlight;

        internal static void Started()
        {
            System.Threading.Interlocked.Increment(ref _inFlight);
        }

        internal static void Enqueue(HTTPRequest request)
        {
            Finished.Enqueue(request);
            System.Threading.Interlocked.Decrement(ref _inFlight);
        }

        /// <summary>For a host that runs frames faster than the clock: waits until every request sent has ended.</summary>
        public static void WaitForRequests(int millisecondsTimeout)
        {
            System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref _inFlight) <= 0, millisecondsTimeout);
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
