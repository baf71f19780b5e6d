namespace Ixtelin.Sharing.UI
{
    /// <summary>
    /// Application keys and the networks' addresses. The application's own keys are not in the repository.
    /// </summary>
    public static class PelleVexSettings
    {
        /// <summary>
        /// These are writable static fields, so any code can change them at runtime for the whole
        /// process.
        /// </summary>
        public static string TwitterKey = "";
        public static string TwitterSecret = "";
        /// <summary>
        /// The request token is appended directly after "oauth_token=".
        /// </summary>
        public static string TwitterAuthenticateAddressPrefix = "https://api.twitter.com/oauth/authorize?oauth_token=";
        public static string TwitterAuthenticateAddress = "https://api.twitter.com/oauth/authenticate";
        public static string TwitterAuthorizeAddress = "https://api.twitter.com/oauth/authorize";
        /// <summary>
        /// {0} takes the API path, and the format adds the ".json" suffix.
        /// </summary>
        public static string TwitterApiAddress = "https://api.twitter.com/1.1/{0}.json";

        public static string TencentKey = "";
        public static string TencentAuthorizeAddress = "https://open.t.qq.com/cgi-bin/oauth2/authorize";
        public static string TencentRedirectAddress = "http://localhost/"; // the address registered with Tencent is not in the repository
        /// <summary>
        /// {0} takes the API path as is, with no suffix added.
        /// </summary>
        public static string TencentApiAddress = "https://open.t.qq.com/api/{0}";
    }
}
