// Stand-in for BestHTTP: HTTPRequest (sent by System.Net.Http on a background task, through http_proxy when set; the
// callback is queued for HTTPManager.OnUpdate on the main thread).
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace BestHTTP
{
    public sealed class HTTPRequest
    {
        private readonly object _lock = new object();
        private CancellationTokenSource _abort;
        private bool _ended;
        private volatile bool _connectTimedOut;
        private HTTPRequestStates _endState;
        private HTTPResponse _endResponse;
        private Exception _endException;

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            Callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
            ConnectTimeout = TimeSpan.FromSeconds(20);
            MaxRedirects = 10;
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }

        public HTTPMethods MethodType { get; private set; }

        public bool IsKeepAlive { get; private set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        /// <summary>The whole request, from sending to the last byte of the answer; past it the state is TimedOut.</summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>Opening the connection (to the proxy when one is set); past it the state is ConnectionTimedOut.</summary>
        public TimeSpan ConnectTimeout { get; set; }

        public int MaxRedirects { get; set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        public HTTPResponse Response { get; private set; }

        public HTTPRequest Send()
        {
            if (State != HTTPRequestStates.Initial)
            {
                return this;
            }
            State = HTTPRequestStates.Processing;
            _abort = new CancellationTokenSource();
            HTTPManager.Started();
            CancellationToken token = _abort.Token;
            System.Threading.Tasks.Task.Run(() => RunAsync(token));
            return this;
        }

        /// <summary>Stops a request in flight; its callback then comes with the state Aborted.</summary>
        public void Abort()
        {
            if (!End(HTTPRequestStates.Aborted, null, null))
            {
                return;
            }
            State = HTTPRequestStates.Aborted;
            _abort.Cancel();
        }

        internal void CallBack()
        {
            State = _endState;
            Response = _endResponse;
            Exception = _endException;
            if (Callback != null)
            {
                Callback(this, Response);
            }
        }

        private bool End(HTTPRequestStates state, HTTPResponse response, Exception exception)
        {
            lock (_lock)
            {
                if (_ended || _abort == null)
                {
                    return false;
                }
                _ended = true;
                _endState = state;
                _endResponse = response;
                _endException = exception;
            }
            HTTPManager.Enqueue(this);
            return true;
        }

        private async System.Threading.Tasks.Task RunAsync(CancellationToken abort)
        {
            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(abort))
            {
                if (Timeout > TimeSpan.Zero)
                {
                    timeout.CancelAfter(Timeout);
                }
                try
                {
                    using (HttpClient client = new HttpClient(CreateHandler(), true))
                    using (HttpRequestMessage message = new HttpRequestMessage(ToHttpMethod(MethodType), Uri))
                    {
                        client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                        message.Headers.ConnectionClose = !IsKeepAlive;
                        if (MethodType == HTTPMethods.Post)
                        {
                            // The body is always empty in this stub, since it offers no way to add
                            // data; BestHTTP sends the fields or raw data set on the request.
                            message.Content = new ByteArrayContent(new byte[0]);
                        }
                        using (HttpResponseMessage answer = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, timeout.Token))
                        {
                            byte[] data = await answer.Content.ReadAsByteArrayAsync(timeout.Token);
                            End(HTTPRequestStates.Finished, new HTTPResponse(data), null);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (abort.IsCancellationRequested)
                    {
                        End(HTTPRequestStates.Aborted, null, null);
                    }
                    else if (_connectTimedOut)
                    {
                        End(HTTPRequestStates.ConnectionTimedOut, null, null);
                    }
                    else if (timeout.IsCancellationRequested)
                    {
                        End(HTTPRequestStates.TimedOut, null, null);
                    }
                    else
                    {
                        End(HTTPRequestStates.Error, null, e);
                    }
                }
            }
        }

        private SocketsHttpHandler CreateHandler()
        {
            SocketsHttpHandler handler = new SocketsHttpHandler();
            handler.AllowAutoRedirect = MaxRedirects > 0;
            handler.MaxAutomaticRedirections = Math.Max(1, MaxRedirects);
            handler.UseCookies = HTTPManager.IsCookiesEnabled;
            handler.PooledConnectionIdleTimeout = HTTPManager.MaxConnectionIdleTime;
            handler.MaxConnectionsPerServer = Math.Max(1, (int)HTTPManager.MaxConnectionPerServer);
            // This stub reads the proxy from the http_proxy or HTTP_PROXY environment variable and
            // uses it only for http addresses, unlike BestHTTP, which takes it from the Proxy set
            // on the request or on HTTPManager.
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            if (string.IsNullOrEmpty(proxy))
            {
                proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
            }
            if (!string.IsNullOrEmpty(proxy) && Uri.Scheme == "http")
            {
                handler.Proxy = new WebProxy(new Uri(proxy.Contains("://") ? proxy : "http://" + proxy));
                handler.UseProxy = true;
            }
            else
            {
                handler.UseProxy = false;
            }
            TimeSpan connectTimeout = ConnectTimeout;
            handler.ConnectCallback = async (context, token) =>
            {
                Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                socket.NoDelay = true;
                using (CancellationTokenSource connect = CancellationTokenSource.CreateLinkedTokenSource(token))
                {
                    if (connectTimeout > TimeSpan.Zero)
                    {
                        connect.CancelAfter(connectTimeout);
                    }
                    try
                    {
                        await socket.ConnectAsync(context.DnsEndPoint, connect.Token);
                    }
                    catch (OperationCanceledException) when (!token.IsCancellationRequested)
                    {
                        socket.Dispose();
                        _connectTimedOut = true;
                        throw new TimeoutException("Connection to " + context.DnsEndPoint + " timed out");
                    }
                    catch
                    {
                        socket.Dispose();
                        throw;
                    }
                }
                return new NetworkStream(socket, true);
            };
            return handler;
        }

        private static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head:
                    return HttpMethod.Head;
                case HTTPMethods.Post:
                    return HttpMethod.Post;
                default:
                    return HttpMethod.Get;
            }
        }
    }
}
