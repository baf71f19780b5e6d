/*
 * Posts a status message with a media file to the Twitter API through a hand-built multipart POST
 * signed with OAuth 1.0 HMAC-SHA1. The access token pair lives in static fields that either
 * SetLocalTokens overload fills, and it must be set before PostWithMediaAsync runs, because the
 * background worker reads it when signing. PostWithMediaAsync starts TweetWithMediaTask on the
 * thread pool and returns at once. The worker streams the multipart header, the file in chunks and
 * the closing boundary, and reports progress and errors through the monitor. All state is static,
 * so every caller shares one token pair.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using Twitterizer;


namespace Ixtelin.Sharing.UI
{
    class TwitterWrapper
    {
        public static string pin = "";
        public static string callbackAddy = "oob";
        public static string screenName;
        public static OAuthTokenResponse RequestTokenResponse;
        public static OAuthTokenResponse AccessTokenResponse;

        private static readonly string OAuthVersion = "1.0";
        private static string BaseUri { get { return PelleVexSettings.TwitterApiAddress; } }
        private static readonly string PostPicture = "statuses/update_with_media";

        /// <summary>
        /// Token pair used to sign each post; these stay empty strings until a SetLocalTokens
        /// overload runs.
        /// </summary>
        private static string _AccessToken = "";
        private static string _AccessTokenSecret = "";

        /// <summary>
        /// Copies the pair out of AccessTokenResponse, which must already be assigned or a
        /// NullReferenceException is thrown.
        /// </summary>
        public static void SetLocalTokens()
        {
            _AccessToken = TwitterWrapper.AccessTokenResponse.Token;
            _AccessTokenSecret = TwitterWrapper.AccessTokenResponse.TokenSecret;
        }

        public static bool SetLocalTokens(string accessToken, string tokenSec)
        {
            try
            {
                _AccessToken = accessToken;
                _AccessTokenSecret = tokenSec;
                return true;
            }
            catch(Exception)
            {
                Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("SetLocalTokens");
                return false;
            }            
        }

        private static string GenerateOAuthNonce()
        {
            // The nonce is the Base64 of the local DateTime tick count, written as
            // invariant-culture digits.
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(System.DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture)));
        }

        private static string GenerateTimestamp()
        {
            // Whole seconds since 1970-01-01 UTC, truncated by the long cast; for example, 1.5 s
            // after the epoch gives "1".
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
        }

        // Create HMACSHA1 Signatureall
        private static string SignatureInputString(string signatureKey, string signatureString)
        {
            // The key arrives as "consumerSecret&tokenSecret"; the result is the Base64 HMAC-SHA1
            // digest of the base string.
            var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(signatureKey));
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureString)));
        }

        private static string GetSendPictureHttpHeader(string boundary, string description, string filePath)
        {
            //一応ファイル名で送っているけれど、実際には使われない
            const string ImageParamName = "media[]";
            StringBuilder header = new StringBuilder();
            string start = "--" + boundary;

            // The status part is written only when a description exists, so an empty message sends
            // the media part alone.
            if (!string.IsNullOrEmpty(description))
            {
                header.AppendLine(start);
                header.AppendLine("Content-Disposition: form-data; name=\"status\"");
                header.AppendLine();
                header.AppendLine(description);
            }

            string myFileName = "vedio";
            // For "C:\clips\a.mp4" the index is 8 and the name becomes "a.mp4". With no backslash
            // the index is -1, and Substring(0) keeps the whole path. "vedio" remains only when
            // the last backslash is at position 0.
            int index = filePath.LastIndexOf("\\");
            if (index != 0)
            {
                myFileName = filePath.Substring(index + 1);
            }

            header.AppendLine(start);
            header.AppendLine("Content-Type: application/octet-stream");
            header.AppendLine(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"", ImageParamName, myFileName));
            // This blank line ends the part headers; the raw file bytes written by
            // TweetWithMediaTask follow it directly.
            header.AppendLine();
            return header.ToString();
        }

        private static string GetSendPictureHttpEnd(string boundary)
        {
            StringBuilder end = new StringBuilder();
            end.AppendLine(); //二つ目のContentの前に改行入れないとちゃんとアップロードされない
            // The closing delimiter is the boundary with a trailing "--", which ends the multipart
            // body.
            end.AppendLine(string.Format("--{0}--", boundary));
            end.AppendLine();
            return end.ToString();
        }

        public static ICancellableTask PostWithMediaAsync(string filePath, string message, IRzShareProgressMonitor monitor, IRzShareHost host)
        {
            CancellableSharingTask cancelToken = new CancellableSharingTask();

            // The task is never awaited. TweetWithMediaTask catches its own exceptions and reports
            // them to the monitor, and it polls the Client token of the returned object between
            // chunks.
            Task.Factory.StartNew(() =>
                TweetWithMediaTask(filePath, message, cancelToken.Client.Token, monitor, host)
            );

            return (cancelToken as ICancellableTask);
        }

        private static void TweetWithMediaTask(string filePath, string message, CancellationToken canceltoken, IRzShareProgressMonitor monitor, IRzShareHost host)
        {            
            // SortedDictionary keeps the parameters ordered by key, so they enter the signature
            // base string in a fixed order. The same set, plus oauth_signature, forms the
            // Authorization header.
            var oAuthParam = new SortedDictionary<string, string> {
                { "oauth_consumer_key",     PelleVexSettings.TwitterKey },
                { "oauth_nonce",            GenerateOAuthNonce() },
                { "oauth_signature_method", "HMAC-SHA1"},
                { "oauth_timestamp",        GenerateTimestamp() },
                { "oauth_token",            _AccessToken},
                { "oauth_version",          OAuthVersion}
            };
            var signatureParam = new SortedDictionary<string, string>(oAuthParam);

            string KeySecret = PelleVexSettings.TwitterSecret;

            // BaseUri is a format string whose {0} receives the endpoint path.
            string uri = string.Format(BaseUri, PostPicture);
            string signatureKey = KeySecret + "&" + _AccessTokenSecret;

            // The base string joins the method, the escaped URI and the escaped parameter string
            // with '&'. Only the oauth_ parameters are signed, not the status or media form
            // fields.
            string signatureString = "POST&" + Uri.EscapeDataString(uri) + "&" + Uri.EscapeDataString(signatureParam.ToQuery());
            string signature = SignatureInputString(signatureKey, signatureString);
            string authorizationHeader = "OAuth " + oAuthParam.ToQueryQuotationMark() + ", oauth_signature=\"" + Uri.EscapeDataString(signature) + "\"";

            // MultiPartFormを作ります。
            string boundary = DateTime.Now.Ticks.ToString("x");
            string httpHeader = GetSendPictureHttpHeader(boundary, message, filePath);
            string httpEnd = GetSendPictureHttpEnd(boundary);

            // The header is UTF-8 encoded so non-ASCII status text survives; the end section holds
            // only ASCII.
            byte[] headerBytes = Encoding.UTF8.GetBytes(httpHeader);
            byte[] endBytes = Encoding.ASCII.GetBytes(httpEnd);

            HttpWebRequest request = null;
            FileStream fileStream = null;
            BinaryReader binaryReader = null;
            WebResponse response = null;
            Stream responseStream = null;
            StreamReader streamReader = null;
            double written = 0;
            double total;
            
            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                request = (HttpWebRequest)HttpWebRequest.Create(new Uri(uri));
                request.Method = "POST";
                // With buffering off, the body streams straight out, so ContentLength must equal
                // exactly the header, file and end bytes that are written below.
                request.AllowWriteStreamBuffering = false;
                // -1 means no timeout, so large uploads are not cut off.
                request.Timeout = -1;
                request.KeepAlive = false;
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.ContentLength = fileStream.Length + headerBytes.Length + endBytes.Length;
                request.Headers.Add("Authorization", authorizationHeader);

                total = headerBytes.Length + endBytes.Length + fileStream.Length;

                int bufferSize = 10240 * 4;
                byte[] readBytes = new byte[bufferSize];

                binaryReader = new BinaryReader(fileStream);
                // The first chunk is read before the request stream opens. An empty file therefore
                // skips the loop, and only the header and end are sent.
                int readed = binaryReader.Read(readBytes, 0, bufferSize);

                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(headerBytes, 0, headerBytes.Length);
                    written += headerBytes.Length;

                    while (readed > 0)
                    {
                        // Cancellation is checked once per chunk. Throwing a RequestCanceled
                        // WebException routes it through the catch below.
                        if (canceltoken.IsCancellationRequested == true)
                        {
                            throw new WebException("Twitter request cancelled.", WebExceptionStatus.RequestCanceled);
                        }

                        if (requestStream.CanWrite == true)
                        {
                        requestStream.Write(readBytes, 0, readed);
                        written += readed;
                        readed = binaryReader.Read(readBytes, 0, bufferSize);
                        }
                        else
                        {
                            // When the stream can't take data, nothing is read and the loop
                            // retries after 50 ms; progress is still reported for that pass.
                            System.Threading.Thread.Sleep(50);
                        }


                        // With a 200-byte header, a 60-byte end and a 100000-byte file, total is
                        // 100260. After the first 40960-byte chunk, written is 41160, and 41.05
                        // truncates to 41.
                        double progress = (int)((double)written / (double)total * 100.0);

                        if(monitor != null) { monitor.TriggerOnProgress(new RzPostProgress(written, total, progress)); }                        
                    }

                    requestStream.Write(endBytes, 0, endBytes.Length);
                }

                // The response body is read to the end and discarded; success means only that
                // GetResponse did not throw.
                response = request.GetResponse();
                responseStream = response.GetResponseStream();
                streamReader = new StreamReader(responseStream);
                streamReader.ReadToEnd();

                if (monitor != null) { monitor.TriggerOnProgress(new RzPostProgress(written, total, 100)); }

                Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("Completed post to Twitter: " + filePath);
            }
            catch(Exception e1)
            {
                // A cancellation adds log lines, but TriggerOnError still runs for it as for every
                // other exception.
                if (canceltoken.IsCancellationRequested == true)
                {
                    Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("Tweet cancelled.");
                    Console.Write("Tweet cancelled.");
                }

                if (monitor != null) { monitor.TriggerOnError(e1.Message); }
            }
            finally
            {                
                if (responseStream != null) { responseStream.Close(); }
                if (streamReader != null) { streamReader.Close(); }
                if (response != null) { response.Close(); }
                if (binaryReader != null) { binaryReader.Close(); }
                if (fileStream != null) { fileStream.Close(); }
                // Abort runs after every stream is closed, whether the post succeeded or failed.
                if (request != null) { request.Abort(); }
            }           
        }
    }
}
