/*
 * Holds the signed-in user's Tencent Weibo tokens in static properties shared by all posts, and
 * posts a picture with a message. GetAuthorizeUrl builds the implicit-grant address; AccessToken
 * and OpenId are then set from outside. PostWithMediaAsync starts PostWithMediaTask on a task and
 * returns a cancel handle at once. The task streams a multipart body of form fields, the file and
 * a closing boundary, with the length set in advance, and reports progress to the monitor. It
 * checks the JSON reply's ret and reports any failure or cancellation through
 * monitor.TriggerOnError instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Text.Json;


namespace Ixtelin.Sharing.UI
{
    /// <summary>
    /// Tencent Weibo (OAuth 2.0, API v2): the tokens of the signed-in user and the picture post.
    /// </summary>
    class TencentWrapper
    {
        /// <summary>
        /// Sent as the oauth_version form field.
        /// </summary>
        private static readonly string OAuthVersion = "2.a";
        /// <summary>
        /// Formatted into the {0} of TencentApiAddress.
        /// </summary>
        private static readonly string PostPicture = "t/add_pic";

        /// <summary>
        /// Read when a post starts; a null token or OpenId is sent as an empty string.
        /// </summary>
        public static string AccessToken { get; set; }
        public static string AccessTokenSecret { get; private set; }   // OAuth 2.0 has no token secret
        public static string OpenId { get; set; }
        public static string OpenKey { get; set; }

        // implicit grant: the tokens come back in the address the browser is sent to
        public static string GetAuthorizeUrl()
        {
            // Both values are escaped, and response_type=token asks for the tokens in the redirect
            // address.
            return PelleVexSettings.TencentAuthorizeAddress + "?client_id=" + Uri.EscapeDataString(PelleVexSettings.TencentKey)
                + "&response_type=token&redirect_uri=" + Uri.EscapeDataString(PelleVexSettings.TencentRedirectAddress);
        }

        public static ICancellableTask PostWithMediaAsync(string filePath, string message, IRzShareProgressMonitor monitor, IRzShareHost host)
        {
            // The token source lives in the returned handle, so calling Cancel on it sets the
            // token that the upload loop checks.
            CancellableSharingTask cancelToken = new CancellableSharingTask();

            // The task itself is not kept; PostWithMediaTask catches its own exceptions and
            // reports them to the monitor.
            Task.Factory.StartNew(() =>
                PostWithMediaTask(filePath, message, cancelToken.Client.Token, monitor, host)
            );

            return cancelToken;
        }

        private static void PostWithMediaTask(string filePath, string message, CancellationToken canceltoken, IRzShareProgressMonitor monitor, IRzShareHost host)
        {
            // SortedDictionary orders the fields by key, so the form parts are written in key
            // order.
            var param = new SortedDictionary<string, string> {
                { "access_token",       AccessToken ?? "" },
                { "clientip",           "127.0.0.1" },
                { "content",            message ?? "" },
                { "format",             "json" },
                { "oauth_consumer_key", PelleVexSettings.TencentKey },
                { "oauth_version",      OAuthVersion },
                { "openid",             OpenId ?? "" },
                { "scope",              "all" }
            };

            // The boundary is the current tick count in hexadecimal.
            string boundary = DateTime.Now.Ticks.ToString("x");
            StringBuilder header = new StringBuilder();
            foreach (var p in param)
            {
                header.AppendLine("--" + boundary);
                header.AppendLine("Content-Disposition: form-data; name=\"" + p.Key + "\"");
                header.AppendLine();
                header.AppendLine(p.Value);
            }
            header.AppendLine("--" + boundary);
            header.AppendLine("Content-Type: application/octet-stream");
            header.AppendLine("Content-Disposition: form-data; name=\"pic\"; filename=\"" + Path.GetFileName(filePath) + "\"");
            header.AppendLine();

            // The header is encoded to bytes first, so ContentLength counts bytes and not
            // characters.
            byte[] headerBytes = Encoding.UTF8.GetBytes(header.ToString());
            // The closing boundary starts with a line break to end the file part.
            byte[] endBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            double written = 0;
            double total;

            try
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(String.Format(PelleVexSettings.TencentApiAddress, PostPicture)));
                    request.Method = "POST";
                    // With buffering off, the body is sent as it is written, so ContentLength must
                    // equal the bytes written exactly. Example: a 500-byte header, a 100000-byte
                    // file and a 30-byte end give 100530.
                    request.AllowWriteStreamBuffering = false;
                    request.KeepAlive = false;
                    request.ContentType = "multipart/form-data; boundary=" + boundary;
                    request.ContentLength = fileStream.Length + headerBytes.Length + endBytes.Length;
                    total = request.ContentLength;

                    // The file is sent in 40960-byte chunks.
                    byte[] readBytes = new byte[10240 * 4];
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(headerBytes, 0, headerBytes.Length);
                        written += headerBytes.Length;

                        int readed;
                        while ((readed = fileStream.Read(readBytes, 0, readBytes.Length)) > 0)
                        {
                            // Cancellation is checked once per chunk, after a read and before the
                            // write; the throw lands in the catch below.
                            if (canceltoken.IsCancellationRequested == true)
                            {
                                throw new WebException("Tencent request cancelled.", WebExceptionStatus.RequestCanceled);
                            }

                            requestStream.Write(readBytes, 0, readed);
                            written += readed;

                            // The percentage is cut to a whole number: 50265 of 100530 bytes gives
                            // 50.
                            if (monitor != null) { monitor.TriggerOnProgress(new RzPostProgress(written, total, (int)(written / total * 100.0))); }
                        }

                        requestStream.Write(endBytes, 0, endBytes.Length);
                    }

                    using (WebResponse response = request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        // {"ret":0,"msg":"ok",...}; any other ret is a refusal
                        using (JsonDocument result = JsonDocument.Parse(reader.ReadToEnd()))
                        {
                            JsonElement ret;
                            // A missing or non-zero ret becomes a WebException with the reply's
                            // msg, or a fixed text when msg is absent; a ret that is not a number
                            // also throws from GetInt32.
                            if (result.RootElement.TryGetProperty("ret", out ret) == false || ret.GetInt32() != 0)
                            {
                                JsonElement msg;
                                throw new WebException(result.RootElement.TryGetProperty("msg", out msg) ? msg.ToString() : "Tencent refused the post.");
                            }
                        }
                    }
                }

                // 100 percent is reported only after the reply has been accepted.
                if (monitor != null) { monitor.TriggerOnProgress(new RzPostProgress(written, total, 100)); }

                Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("Completed post to Tencent Weibo: " + filePath);
            }
            catch (Exception e1)
            {
                // A cancelled post is logged, and is still passed to the monitor as an error
                // below.
                if (canceltoken.IsCancellationRequested == true)
                {
                    Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("Tencent post cancelled.");
                }

                if (monitor != null) { monitor.TriggerOnError(e1.Message); }
            }
        }
    }
}
