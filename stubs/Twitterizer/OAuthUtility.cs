// Stands in for Twitterizer.OAuthUtility (Twitterizer library): the OAuth 1.0a request-token and access-token requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Twitterizer
{
    public static class OAuthUtility
    {
        /// <summary>Where the token requests go (Twitter's addresses; a run against a stand-in points them elsewhere).</summary>
        public static string RequestTokenAddress = "https://api.twitter.com/oauth/request_token";
        public static string AccessTokenAddress = "https://api.twitter.com/oauth/access_token";

        public static OAuthTokenResponse GetRequestToken(string consumerKey, string consumerSecret, string callbackAddress)
        {
            var p = new Dictionary<string, string> { { "oauth_callback", callbackAddress } };
            return Request(RequestTokenAddress, consumerKey, consumerSecret, p);
        }

        public static OAuthTokenResponse GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string verifier)
        {
            var p = new Dictionary<string, string> { { "oauth_token", requestToken }, { "oauth_verifier", verifier } };
            return Request(AccessTokenAddress, consumerKey, consumerSecret, p);
        }

        private static OAuthTokenResponse Request(string address, string consumerKey, string consumerSecret, Dictionary<string, string> extra)
        {
            var p = new SortedDictionary<string, string>(extra, StringComparer.Ordinal) {
                { "oauth_consumer_key", consumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString(CultureInfo.InvariantCulture) },
                { "oauth_version", "1.0" }
            };
            string baseString = "POST&" + Uri.EscapeDataString(address) + "&"
                + Uri.EscapeDataString(String.Join("&", p.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value))));
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Uri.EscapeDataString(consumerSecret) + "&")))
            {
                p.Add("oauth_signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))));
            }
            string header = "OAuth " + String.Join(", ", p.Select(kv => Uri.EscapeDataString(kv.Key) + "=\"" + Uri.EscapeDataString(kv.Value) + "\""));

            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, address))
            {
                request.Headers.TryAddWithoutValidation("Authorization", header);
                HttpResponseMessage response = client.Send(request);
                string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    // Twitterizer wraps a failed request in TwitterizerException; this stub throws
                    // InvalidOperationException with the status and body.
                    throw new InvalidOperationException("OAuth token request failed: " + (int)response.StatusCode + " " + body);
                }
                var answer = HttpUtility.ParseQueryString(body);
                return new OAuthTokenResponse { Token = answer["oauth_token"], TokenSecret = answer["oauth_token_secret"], ScreenName = answer["screen_name"] };
            }
        }
    }
}
