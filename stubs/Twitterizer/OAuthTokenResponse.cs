// Stands in for Twitterizer.OAuthTokenResponse (Twitterizer library): the tokens a token request answers.
namespace Twitterizer
{
    /// <summary>
    /// Twitterizer's class also has UserId; this stub has none.
    /// </summary>
    public class OAuthTokenResponse
    {
        public string Token { get; set; }

        public string TokenSecret { get; set; }

        public string ScreenName { get; set; }
    }
}
