// Stands in for the Twitter (OAuth 1.0a, PIN sign-in, update_with_media) and Tencent Weibo (OAuth 2.0 implicit sign-in, t/add_pic) services, on loopback.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace SharingNetworks
{
    /// <summary>One post the stand-in accepted.</summary>
    public class ReceivedPost
    {
        public string Network;
        public string Text;
        public byte[] Picture;
    }

    /// <summary>
    /// A plain stand-in for the two networks: it signs one user in, keeps the tokens it issued,
    /// checks each request against them (OAuth 1.0a whole-second timestamps and HMAC-SHA1 signatures for Twitter) and keeps the posts it accepted.
    /// </summary>
    public class SharingNetworksStandIn : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly string _Key, _Secret, _TencentKey, _User;
        private readonly Dictionary<string, string[]> _RequestTokens = new Dictionary<string, string[]>(); // token -> secret, pin
        private readonly Dictionary<string, string> _AccessTokens = new Dictionary<string, string>();     // token -> secret / openid
        private int _Counter;

        public readonly List<ReceivedPost> Posts = new List<ReceivedPost>();
        public string BaseAddress { get; private set; }

        public SharingNetworksStandIn(string twitterKey, string twitterSecret, string tencentKey, string user)
        {
            _Key = twitterKey; _Secret = twitterSecret; _TencentKey = tencentKey; _User = user;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseAddress = "http://127.0.0.1:" + port + "/";
            _Listener.Prefixes.Add(BaseAddress);
            _Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() { _Listener.Close(); }

        /// <summary>A session the user opened earlier: a Twitter access token and secret, or a Tencent access token and openid.</summary>
        public string[] IssueAccessToken()
        {
            string t = NewToken(), s = NewToken();
            lock (_AccessTokens) { _AccessTokens[t] = s; }
            return new[] { t, s };
        }

        private string NewToken() { lock (this) { return Convert.ToHexString(RandomNumberGenerator.GetBytes(8)) + (++_Counter); } }

        private void Serve()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext c;
                try { c = _Listener.GetContext(); } catch (Exception) { return; }
                int status = 200;
                string body, location = null;
                try { body = Handle(c.Request, ref status, ref location); }
                catch (Exception e) { status = 500; body = e.Message; }
                try
                {
                    if (location != null) { c.Response.RedirectLocation = location; }
                    c.Response.StatusCode = status;
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
                catch (Exception) { } // the client went away
            }
        }

        private string Handle(HttpListenerRequest r, ref int status, ref string location)
        {
            string path = r.Url.AbsolutePath;
            byte[] content = new byte[0];
            if (r.HasEntityBody) { var ms = new System.IO.MemoryStream(); r.InputStream.CopyTo(ms); content = ms.ToArray(); }

            if (path == "/oauth/request_token" || path == "/oauth/access_token" || path == "/1.1/statuses/update_with_media.json")
            {
                var oauth = ParseOAuthHeader(r.Headers["Authorization"]);
                string token = oauth.ContainsKey("oauth_token") ? oauth["oauth_token"] : null;
                string tokenSecret = "";
                if (path.StartsWith("/1.1/")) { if (token == null || !_AccessTokens.TryGetValue(token, out tokenSecret)) { status = 401; return "{\"errors\":[{\"code\":89,\"message\":\"Invalid or expired token\"}]}"; } }
                long seconds;
                if (oauth.GetValueOrDefault("oauth_consumer_key") != _Key || !long.TryParse(oauth.GetValueOrDefault("oauth_timestamp"), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out seconds) || !SignatureValid(oauth, "POST", r.Url.GetLeftPart(UriPartial.Path), tokenSecret))
                {
                    status = 401; return "{\"errors\":[{\"code\":32,\"message\":\"Could not authenticate you.\"}]}";
                }
                if (path == "/oauth/request_token")
                {
                    string t = NewToken(), s = NewToken(), pin = (RandomNumberGenerator.GetInt32(1000000, 9999999)).ToString();
                    _RequestTokens[t] = new[] { s, pin };
                    return "oauth_token=" + t + "&oauth_token_secret=" + s + "&oauth_callback_confirmed=true";
                }
                if (path == "/oauth/access_token")
                {
                    string[] req;
                    // Twitter request tokens also expire after a while, and a verifier belongs to
                    // one authorize visit. Here a request token stays valid until it is exchanged,
                    // and its PIN never changes.
                    if (token == null || !_RequestTokens.TryGetValue(token, out req) || req[1] != oauth.GetValueOrDefault("oauth_verifier")) { status = 401; return "Invalid request token or verifier"; }
                    _RequestTokens.Remove(token);
                    string t = NewToken(), s = NewToken();
                    _AccessTokens[t] = s;
                    return "oauth_token=" + t + "&oauth_token_secret=" + s + "&screen_name=" + _User;
                }
                var parts = ParseMultipart(content, r.ContentType);
                lock (Posts) { Posts.Add(new ReceivedPost { Network = "Twitter", Text = Text(parts, "status"), Picture = parts["media[]"] }); }
                return "{\"id_str\":\"" + Posts.Count + "\",\"text\":\"" + Text(parts, "status") + "\"}";
            }
            if (path == "/oauth/authorize")
            {
                string[] req;
                if (!_RequestTokens.TryGetValue(r.QueryString["oauth_token"] ?? "", out req)) { status = 403; return "<html><body>Invalid request token.</body></html>"; }
                return "<html><body><p>You've granted access.</p><div id=\"oauth_pin\">" + req[1] + "</div></body></html>";
            }
            if (path == "/cgi-bin/oauth2/authorize")
            {
                if (r.QueryString["client_id"] != _TencentKey || r.QueryString["response_type"] != "token") { status = 400; return "invalid client"; }
                string t = NewToken(), openid = NewToken(), openkey = NewToken();
                _AccessTokens[t] = openid;
                status = 302;
                location = r.QueryString["redirect_uri"] + "#access_token=" + t + "&expires_in=604800&openid=" + openid + "&openkey=" + openkey;
                return "";
            }
            if (path == "/api/t/add_pic")
            {
                var parts = ParseMultipart(content, r.ContentType);
                string openid;
                if (Text(parts, "oauth_consumer_key") != _TencentKey || !_AccessTokens.TryGetValue(Text(parts, "access_token"), out openid) || openid != Text(parts, "openid"))
                {
                    // A Tencent post that fails the key, token or openid check still gets HTTP
                    // status 200, with ret 3 in the body. The same answer is given whichever of
                    // the three checks failed.
                    return "{\"ret\":3,\"msg\":\"check sign error\",\"errcode\":0}";
                }
                lock (Posts) { Posts.Add(new ReceivedPost { Network = "Tencent", Text = Text(parts, "content"), Picture = parts["pic"] }); }
                return "{\"ret\":0,\"msg\":\"ok\",\"errcode\":0,\"data\":{\"id\":\"" + Posts.Count + "\"}}";
            }
            status = 404;
            return "not found";
        }

        private static Dictionary<string, string> ParseOAuthHeader(string header)
        {
            var d = new Dictionary<string, string>();
            if (header == null || !header.StartsWith("OAuth ")) { return d; }
            foreach (string item in header.Substring(6).Split(','))
            {
                int eq = item.IndexOf('=');
                if (eq > 0) { d[Uri.UnescapeDataString(item.Substring(0, eq).Trim())] = Uri.UnescapeDataString(item.Substring(eq + 1).Trim().Trim('"')); }
            }
            return d;
        }

        private bool SignatureValid(Dictionary<string, string> oauth, string method, string url, string tokenSecret)
        {
            var p = oauth.Where(kv => kv.Key != "oauth_signature").OrderBy(kv => kv.Key, StringComparer.Ordinal);
            // The base string always uses POST and only the parameters from the Authorization
            // header. Twitter's OAuth 1.0a check uses the request's real method and also signs
            // query-string and form-encoded body parameters. Here those extra parameters are
            // neither required nor checked.
            string baseString = method + "&" + Uri.EscapeDataString(url) + "&"
                + Uri.EscapeDataString(String.Join("&", p.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value))));
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Uri.EscapeDataString(_Secret) + "&" + Uri.EscapeDataString(tokenSecret))))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))) == oauth.GetValueOrDefault("oauth_signature");
            }
        }

        private static string Text(Dictionary<string, byte[]> parts, string name)
        {
            return parts.ContainsKey(name) ? Encoding.UTF8.GetString(parts[name]) : null;
        }

        // multipart/form-data; lines may end in CRLF or LF
        private static Dictionary<string, byte[]> ParseMultipart(byte[] content, string contentType)
        {
            var parts = new Dictionary<string, byte[]>();
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(contentType.IndexOf("boundary=") + 9));
            int start = IndexOf(content, delimiter, 0);
            while (start >= 0)
            {
                int from = start + delimiter.Length;
                int next = IndexOf(content, delimiter, from);
                if (next < 0) { break; }
                int to = next;
                if (to > from && content[to - 1] == '\n') { to--; }
                if (to > from && content[to - 1] == '\r') { to--; }
                int headEnd = IndexOf(content, new byte[] { (byte)'\n', (byte)'\r', (byte)'\n' }, from);
                int headEndLf = IndexOf(content, new byte[] { (byte)'\n', (byte)'\n' }, from);
                int bodyStart = (headEndLf >= 0 && (headEnd < 0 || headEndLf < headEnd)) ? headEndLf + 2 : headEnd + 3;
                string head = Encoding.UTF8.GetString(content, from, bodyStart - from);
                int n = head.IndexOf("name=\"");
                if (n >= 0 && bodyStart <= to)
                {
                    string name = head.Substring(n + 6, head.IndexOf('"', n + 6) - n - 6);
                    parts[name] = content.Skip(bodyStart).Take(to - bodyStart).ToArray();
                }
                start = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) { j++; }
                if (j == pattern.Length) { return i; }
            }
            return -1;
        }
    }
}
