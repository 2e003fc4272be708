// Stand-in for the game's servers: a small HTTP/1.1 server on 127.0.0.1 that the game reaches through http_proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Accepts proxy-form ("GET http://host/path HTTP/1.1") and origin-form requests. Paths with
/// /index.php/api/NAME go to GameApi; any other URL (the connectivity check HEAD http://www.baidu.com,
/// pictures) gets 200 "ok". Usage: GameServer PORT [--config FILE] [--stdin-exit]. Port 0 picks a free port.
/// </summary>
public static class Program
{
    private const string ApiMarker = "/index.php/api/";
    private static readonly object Gate = new object();
    private static GameApi _api;

    public static int Main(string[] args)
    {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: GameServer PORT [--config FILE] [--stdin-exit]");
            return 2;
        }
        string configFile = null;
        bool stdinExit = false;
        for (int i = 1; i < args.Length; i++)
        {
            if (args[i] == "--config" && i + 1 < args.Length) configFile = args[++i];
            else if (args[i] == "--stdin-exit") stdinExit = true;
        }
        _api = new GameApi(configFile);
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("GameServer listening on http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
        if (stdinExit)
        {
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null) { }
                Environment.Exit(0);
            }) { IsBackground = true }.Start();
        }
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    private static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (Stream stream = new BufferedStream(client.GetStream()))
            {
                client.ReceiveTimeout = 30000;
                while (ServeOne(stream)) { }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }

    /// <summary>Reads one request, writes its answer; false when the connection should close.</summary>
    private static bool ServeOne(Stream stream)
    {
        string requestLine = ReadLine(stream);
        if (string.IsNullOrEmpty(requestLine))
        {
            return false;
        }
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string line;
        while (!string.IsNullOrEmpty(line = ReadLine(stream)))
        {
            int colon = line.IndexOf(':');
            if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }
        string[] parts = requestLine.Split(' ');
        if (parts.Length != 3)
        {
            Write(stream, "HTTP/1.1", 400, "text/plain", "bad request", false, false);
            return false;
        }
        string method = parts[0];
        string target = parts[1];
        string version = parts[2];
        byte[] body = ReadBody(stream, headers);
        string connection;
        headers.TryGetValue("Connection", out connection);
        bool keepAlive = version == "HTTP/1.1"
            ? !string.Equals(connection, "close", StringComparison.OrdinalIgnoreCase)
            : string.Equals(connection, "keep-alive", StringComparison.OrdinalIgnoreCase);

        int status;
        string contentType = "application/json; charset=utf-8";
        string answer;
        string host;
        headers.TryGetValue("Host", out host);
        Uri uri;
        if (method == "CONNECT" || !Uri.TryCreate(target.StartsWith("/") ? "http://" + (host ?? "localhost") + target : target, UriKind.Absolute, out uri))
        {
            status = 405;
            contentType = "text/plain";
            answer = "not supported";
            keepAlive = false;
            uri = null;
        }
        else
        {
            string path = uri.AbsolutePath;
            int at = path.IndexOf(ApiMarker, StringComparison.Ordinal);
            if (at < 0)
            {
                status = 200;
                contentType = "text/plain";
                answer = "ok";
            }
            else
            {
                Dictionary<string, string> q = ParseQuery(uri.Query.TrimStart('?'));
                if (body.Length > 0)
                {
                    foreach (KeyValuePair<string, string> kv in ParseQuery(Encoding.UTF8.GetString(body)))
                    {
                        if (!q.ContainsKey(kv.Key)) q[kv.Key] = kv.Value;
                    }
                }
                KeyValuePair<int, string> result;
                lock (Gate)
                {
                    result = _api.Handle(path.Substring(at + ApiMarker.Length).TrimEnd('/'), q);
                }
                status = result.Key;
                answer = result.Value;
            }
        }
        Console.WriteLine(method + " " + (uri != null ? uri.AbsoluteUri : target) + " -> " + status + " " + answer);
        Write(stream, version == "HTTP/1.0" ? "HTTP/1.0" : "HTTP/1.1", status, contentType, answer, keepAlive, method == "HEAD");
        return keepAlive;
    }

    private static Dictionary<string, string> ParseQuery(string query)
    {
        Dictionary<string, string> q = new Dictionary<string, string>();
        foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
            q[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
        return q;
    }

    private static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
    {
        string value;
        MemoryStream body = new MemoryStream();
        if (headers.TryGetValue("Transfer-Encoding", out value) && value.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            int size;
            while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0)
            {
                Copy(stream, body, size);
                ReadLine(stream);
            }
            while (!string.IsNullOrEmpty(ReadLine(stream))) { }
        }
        else if (headers.TryGetValue("Content-Length", out value))
        {
            Copy(stream, body, int.Parse(value));
        }
        return body.ToArray();
    }

    private static void Copy(Stream from, Stream to, int count)
    {
        byte[] buffer = new byte[Math.Min(count, 8192) + 1];
        while (count > 0)
        {
            int n = from.Read(buffer, 0, Math.Min(count, buffer.Length));
            if (n <= 0) throw new IOException("connection closed");
            to.Write(buffer, 0, n);
            count -= n;
        }
    }

    /// <summary>One CRLF- (or LF-) terminated line, or null at end of stream.</summary>
    private static string ReadLine(Stream stream)
    {
        StringBuilder sb = new StringBuilder();
        int b;
        while ((b = stream.ReadByte()) >= 0)
        {
            if (b == '\n')
            {
                return sb.ToString().TrimEnd('\r');
            }
            sb.Append((char)b);
        }
        return sb.Length > 0 ? sb.ToString() : null;
    }

    private static void Write(Stream stream, string version, int status, string contentType, string body, bool keepAlive, bool head)
    {
        string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : status == 405 ? "Method Not Allowed" : "Bad Request";
        byte[] content = Encoding.UTF8.GetBytes(body);
        StringBuilder h = new StringBuilder();
        h.Append(version).Append(' ').Append(status).Append(' ').Append(reason).Append("\r\n");
        h.Append("Content-Type: ").Append(contentType).Append("\r\n");
        h.Append("Content-Length: ").Append(content.Length).Append("\r\n");
        h.Append("Connection: ").Append(keepAlive ? "keep-alive" : "close").Append("\r\n\r\n");
        byte[] header = Encoding.ASCII.GetBytes(h.ToString());
        stream.Write(header, 0, header.Length);
        if (!head)
        {
            stream.Write(content, 0, content.Length);
        }
        stream.Flush();
    }
}
