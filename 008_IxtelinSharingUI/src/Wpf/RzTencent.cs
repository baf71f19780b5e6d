/*
 * Connects to Tencent Weibo through the modal sign-in window, picking up the token from the URL
 * the browser is sent to after login. Connect clears the service cookies and shows the window. If
 * the state became Connected, it copies TencentWrapper's static token values into the token file
 * and saves it. At construction, a stored file restores AccessToken, OpenId and OpenKey into
 * TencentWrapper through ProcessLocalToken. Post hands the upload to TencentWrapper only while
 * connected and otherwise returns null.
 */
using System;
using System.Linq;
using System.Windows;
using mshtml;
using Ixtelin.DataTracking.Logs;


namespace Ixtelin.Sharing.UI.Wpf
{
    public class RzTencent : RzShareBase
    {
        public RzTencent(Window host, String tokenpath)
        {
            _SharingType = RzSharingTypes.TencentWeibo;
            _DescriptiveName = "Tencent Weibo";
            this.Initialize(host, tokenpath);
        }

        /// <summary>
        /// Cookie domain cleared before sign-in and on disconnect.
        /// </summary>
        public override string CookieString { get { return "@weibo.com"; } }

        ~RzTencent()
        {
            this.Clean();
        }

        public override void Clean() { }

        /// <summary>
        /// Runs only from Disconnected. The state changes inside OnPageNavigated while the modal
        /// window is open, so once Execute returns, Connected plus a non-null token means sign-in
        /// succeeded and the values are persisted.
        /// </summary>
        public override void Connect()
        {
            if (_State == RzSharingStates.Disconnected)
            {
                ZallaRio.WriteLine("Connecting to " + _DescriptiveName);
                this.ClearCookies(this.CookieString);

                try
                {
                    RzSimpleAuthenticateWindow.Execute(this);

                    if (_State == RzSharingStates.Connected && TencentWrapper.AccessToken != null)
                    {
                        if (_TokenFile == null) { _TokenFile = new TokenFile(); }
                        _TokenFile.AccessToken = TencentWrapper.AccessToken;
                        _TokenFile.AccessTokenSecret = TencentWrapper.AccessTokenSecret;
                        _TokenFile.Others1 = TencentWrapper.OpenId;
                        _TokenFile.Others2 = TencentWrapper.OpenKey;
                        this.SaveTokenFile();
                        ZallaRio.WriteLine("Successfully connected to " + _DescriptiveName);
                    }
                    ZallaRio.WriteLine("Closed authenticate window for " + _DescriptiveName + " : " + _State.ToString());
                }
                catch (Exception e1)
                {
                    Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("ERROR: Error when connecting to " + _DescriptiveName + " - " + e1.Message);
                }
            }
        }

        public override ICancellableTask Post(string imagepath, string text, IRzShareProgressMonitor monitor)
        {
            if (_State == RzSharingStates.Connected)
            {
                return TencentWrapper.PostWithMediaAsync(imagepath, text, monitor, this);
            }
            return null;
        }

        /// <summary>
        /// Restores the token, OpenId (Others1) and OpenKey (Others2) from disk; a file with no
        /// access token leaves the state Disconnected.
        /// </summary>
        protected override void ProcessLocalToken()
        {
            if (_TokenFile != null && String.IsNullOrEmpty(_TokenFile.AccessToken) == false)
            {
                TencentWrapper.AccessToken = _TokenFile.AccessToken;
                TencentWrapper.OpenId = _TokenFile.Others1;
                TencentWrapper.OpenKey = _TokenFile.Others2;
                this.ChangeState(RzSharingStates.Connected);
            }
        }


        //---------------------------------------------------------------------

        public override void OpenAuthenticateSite(IRzShareBrowser browser)
        {
            if (browser == null) { return; }

            try
            {
                browser.Navigate(TencentWrapper.GetAuthorizeUrl());
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.Message);
            }
        }

        // Update token state depending on web page results
        public override void OnPageLoadCompleted(IRzShareBrowser browser, string url)
        {
            // Nothing to do here
        }

        // Update token state depending on web page results
        public override void OnPageNavigated(IRzShareBrowser browser, Uri url)
        {
            string urlStr = url.ToString();

            if (urlStr.IndexOf("access_token=", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                int index = urlStr.IndexOf("access_token", StringComparison.OrdinalIgnoreCase);
                urlStr = urlStr.Substring(index);

                string accessToken = System.Web.HttpUtility.ParseQueryString(urlStr).Get("access_token");
                string openId = System.Web.HttpUtility.ParseQueryString(urlStr).Get("openid");
                string openKey = System.Web.HttpUtility.ParseQueryString(urlStr).Get("openkey");

                if (accessToken != null)
                {
                    TencentWrapper.AccessToken = accessToken;
                    TencentWrapper.OpenId = openId;
                    TencentWrapper.OpenKey = openKey;
                    // Closing the window ends the modal Execute call in Connect, which then sees
                    // Connected and saves the token.
                    browser.CloseBrowser();
                    this.ChangeState(RzSharingStates.Connected);
                }
                else
                {
                    Console.WriteLine("Failed to get Tencent access token");
                }
            }
        }
    }
}
