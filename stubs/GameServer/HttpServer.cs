// Stands in for the web server in front of the game's server: a small HTTP/1.1 server on a TcpListener
// (keep-alive, Content-Length or chunked bodies, url-encoded or multipart forms). Paths are kept raw,
// because the client asks for "http://host:port//get_addr.jsp" style URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class HttpRequest
    {
        public string Method;
        public string RawTarget;
        /// Path with slashes collapsed and no leading slash, url-decoded ("android/assetbundles/x.ab").
        public string Path;
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = Array.Empty<byte>();
        public Dictionary<string, string> Form = new Dictionary<string, string>();

        public string Host => Headers.TryGetValue("Host", out var h) && h.Length > 0 ? h : null;

        /// A form field from the body, else from the query string.
        public string Field(string name)
        {
            if (Form.TryGetValue(name, out var v)) return v;
            if (Query.TryGetValue(name, out v)) return v;
            return null;
        }
    }

    public sealed class HttpResponse
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = Array.Empty<byte>();

        public static HttpResponse Text(string text, int status = 200) =>
            new HttpResponse { Status = status, Body = Encoding.UTF8.GetBytes(text ?? "") };

        public static HttpResponse Json(string json) =>
            new HttpResponse { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json) };

        public static HttpResponse Bytes(byte[] data) =>
            new HttpResponse { ContentType = "application/octet-stream", Body = data };

        public static HttpResponse NotFound(string what) => Text("not found: " + what, 404);
    }

    public sealed class HttpServer : IDisposable
    {
        readonly TcpListener mListener;
        readonly Func<HttpRequest, HttpResponse> mHandler;
        readonly CancellationTokenSource mCancel = new CancellationTokenSource();
        readonly List<TcpClient> mClients = new List<TcpClient>();

        public int Port { get; }

        public HttpServer(int port, Func<HttpRequest, HttpResponse> handler)
        {
            mHandler = handler;
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        async Task AcceptLoop()
        {
            while (!mCancel.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await mListener.AcceptTcpClientAsync(mCancel.Token); }
                catch { break; }
                lock (mClients) mClients.Add(client);
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                var stream = client.GetStream();
                var reader = new ByteReader(stream);
                while (!mCancel.IsCancellationRequested)
                {
                    HttpRequest req = ReadRequest(reader, out bool keepAlive);
                    if (req == null) break;
                    HttpResponse resp;
                    try { resp = mHandler(req) ?? HttpResponse.NotFound(req.RawTarget); }
                    catch (Exception e)
                    {
                        Console.WriteLine("GameServer: error on " + req.RawTarget + ": " + e);
                        resp = HttpResponse.Text("server error: " + e.Message, 500);
                    }
                    WriteResponse(stream, resp, keepAlive, req.Method == "HEAD");
                    if (!keepAlive) break;
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            finally
            {
                lock (mClients) mClients.Remove(client);
                try { client.Close(); } catch { }
            }
        }

        static HttpRequest ReadRequest(ByteReader reader, out bool keepAlive)
        {
            keepAlive = false;
            string line = reader.ReadLine();
            while (line != null && line.Length == 0) line = reader.ReadLine();
            if (line == null) return null;
            var parts = line.Split(' ');
            if (parts.Length < 2) return null;
            var req = new HttpRequest { Method = parts[0].ToUpperInvariant(), RawTarget = parts[1] };
            string version = parts.Length > 2 ? parts[2] : "HTTP/1.0";
            while (true)
            {
                string h = reader.ReadLine();
                if (h == null) return null;
                if (h.Length == 0) break;
                int colon = h.IndexOf(':');
                if (colon > 0) req.Headers[h.Substring(0, colon).Trim()] = h.Substring(colon + 1).Trim();
            }
            req.Headers.TryGetValue("Connection", out var conn);
            keepAlive = version == "HTTP/1.1"
                ? !string.Equals(conn, "close", StringComparison.OrdinalIgnoreCase)
                : string.Equals(conn, "keep-alive", StringComparison.OrdinalIgnoreCase);

            if (req.Headers.TryGetValue("Expect", out var expect) && expect.StartsWith("100", StringComparison.Ordinal))
                reader.WriteContinue();

            if (req.Headers.TryGetValue("Transfer-Encoding", out var te) && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var body = new MemoryStream();
                while (true)
                {
                    string sizeLine = reader.ReadLine();
                    if (sizeLine == null) return null;
                    int semi = sizeLine.IndexOf(';');
                    if (semi >= 0) sizeLine = sizeLine.Substring(0, semi);
                    int size = Convert.ToInt32(sizeLine.Trim(), 16);
                    if (size == 0)
                    {
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        break;
                    }
                    body.Write(reader.ReadBytes(size));
                    reader.ReadLine();
                }
                req.Body = body.ToArray();
            }
            else if (req.Headers.TryGetValue("Content-Length", out var cl) && int.TryParse(cl, out int len) && len > 0)
            {
                req.Body = reader.ReadBytes(len);
            }

            SplitTarget(req);
            ParseForm(req);
            return req;
        }

        static void SplitTarget(HttpRequest req)
        {
            string target = req.RawTarget;
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                int slash = target.IndexOf('/', target.IndexOf("//", StringComparison.Ordinal) + 2);
                target = slash < 0 ? "/" : target.Substring(slash);
            }
            string query = null;
            int q = target.IndexOf('?');
            if (q >= 0) { query = target.Substring(q + 1); target = target.Substring(0, q); }
            var segments = new List<string>();
            foreach (var s in target.Split('/'))
                if (s.Length > 0) segments.Add(Uri.UnescapeDataString(s));
            req.Path = string.Join("/", segments);
            if (query != null) ParseUrlEncoded(query, req.Query);
        }

        static void ParseForm(HttpRequest req)
        {
            if (req.Body.Length == 0) return;
            req.Headers.TryGetValue("Content-Type", out var ct);
            ct = ct ?? "";
            if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                ParseMultipart(req, ct);
            else if (ct.Length == 0 || ct.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                ParseUrlEncoded(Encoding.UTF8.GetString(req.Body), req.Form);
        }

        public static void ParseUrlEncoded(string text, Dictionary<string, string> into)
        {
            foreach (var pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                into[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
            }
        }

        static void ParseMultipart(HttpRequest req, string contentType)
        {
            string boundary = null;
            foreach (var p in contentType.Split(';'))
            {
                var t = p.Trim();
                if (t.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase)) boundary = t.Substring(9).Trim('"');
            }
            if (boundary == null) return;
            // latin1 keeps one char per byte, so offsets map back to the body bytes.
            string body = Encoding.Latin1.GetString(req.Body);
            string delim = "--" + boundary;
            int pos = body.IndexOf(delim, StringComparison.Ordinal);
            while (pos >= 0)
            {
                pos += delim.Length;
                if (body.Length >= pos + 2 && body.Substring(pos, 2) == "--") break;
                int headEnd = body.IndexOf("\r\n\r\n", pos, StringComparison.Ordinal);
                if (headEnd < 0) break;
                string head = body.Substring(pos, headEnd - pos);
                int next = body.IndexOf("\r\n" + delim, headEnd + 4, StringComparison.Ordinal);
                if (next < 0) break;
                string name = null;
                foreach (var hl in head.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!hl.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) continue;
                    foreach (var attr in hl.Split(';'))
                    {
                        var a = attr.Trim();
                        if (a.StartsWith("name=", StringComparison.OrdinalIgnoreCase)) name = a.Substring(5).Trim('"');
                    }
                }
                if (name != null)
                    req.Form[name] = Encoding.UTF8.GetString(req.Body, headEnd + 4, next - (headEnd + 4));
                pos = next + 2;
            }
        }

        static void WriteResponse(Stream stream, HttpResponse resp, bool keepAlive, bool head)
        {
            var sb = new StringBuilder();
            sb.Append("HTTP/1.1 ").Append(resp.Status).Append(' ').Append(Reason(resp.Status)).Append("\r\n");
            sb.Append("Content-Type: ").Append(resp.ContentType).Append("\r\n");
            sb.Append("Content-Length: ").Append(resp.Body.Length).Append("\r\n");
            sb.Append("Cache-Control: no-cache\r\n");
            sb.Append("Connection: ").Append(keepAlive ? "keep-alive" : "close").Append("\r\n\r\n");
            var headBytes = Encoding.ASCII.GetBytes(sb.ToString());
            stream.Write(headBytes, 0, headBytes.Length);
            if (!head) stream.Write(resp.Body, 0, resp.Body.Length);
            stream.Flush();
        }

        static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 400: return "Bad Request";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 500: return "Internal Server Error";
                default: return "Status";
            }
        }

        public void Dispose()
        {
            mCancel.Cancel();
            try { mListener.Stop(); } catch { }
            lock (mClients)
            {
                foreach (var c in mClients) { try { c.Close(); } catch { } }
                mClients.Clear();
            }
        }

        /// Buffered reads of lines and byte counts from a network stream.
        sealed class ByteReader
        {
            readonly Stream mStream;
            readonly byte[] mBuf = new byte[16384];
            int mPos, mLen;

            public ByteReader(Stream stream) { mStream = stream; }

            public void WriteContinue()
            {
                var b = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                mStream.Write(b, 0, b.Length);
                mStream.Flush();
            }

            bool Fill()
            {
                if (mPos < mLen) return true;
                mPos = 0;
                mLen = mStream.Read(mBuf, 0, mBuf.Length);
                return mLen > 0;
            }

            public string ReadLine()
            {
                var line = new MemoryStream();
                while (true)
                {
                    if (!Fill()) return line.Length > 0 ? Encoding.Latin1.GetString(line.ToArray()) : null;
                    byte b = mBuf[mPos++];
                    if (b == (byte)'\n') break;
                    if (b != (byte)'\r') line.WriteByte(b);
                    if (line.Length > 65536) throw new IOException("header line too long");
                }
                return Encoding.Latin1.GetString(line.ToArray());
            }

            public byte[] ReadBytes(int count)
            {
                var data = new byte[count];
                int got = 0;
                while (got < count)
                {
                    if (!Fill()) throw new IOException("connection closed in body");
                    int n = Math.Min(count - got, mLen - mPos);
                    Array.Copy(mBuf, mPos, data, got, n);
                    mPos += n;
                    got += n;
                }
                return data;
            }
        }
    }
}
