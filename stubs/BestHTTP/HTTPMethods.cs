// Stand-in for BestHTTP: HTTPMethods, HTTPRequestStates and the finished-callback delegate.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Head,
        Post
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
