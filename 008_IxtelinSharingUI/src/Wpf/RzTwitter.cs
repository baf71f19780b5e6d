/*
 * Connects to Twitter with the out-of-band PIN flow of OAuth 1.0a through Twitterizer.
 * OpenAuthenticateSite gets a request token and sends the browser to the authenticate page.
 * OnPageLoadCompleted scrapes the PIN from the page that follows, and SetTwitterToken exchanges
 * request token and PIN for an access token kept in TwitterWrapper. Connect wraps this flow in the
 * modal sign-in window, then writes the token and secret to the token file. At construction,
 * ProcessLocalToken reloads a saved pair. Post delegates to TwitterWrapper.PostWithMediaAsync only
 * while connected and otherwise returns null.
 */
using System;
using System.Windows;
using mshtml;
using System.Text.RegularExpressions;
using System.ComponentModel; 
using Ixtelin.DataTracking.Logs;


namespace Ixtelin.Sharing.UI.Wpf
{
    public class RzTwitter : RzShareBase
    {
        public RzTwitter(Window host, String tokenpath)
        {
            _SharingType = RzSharingTypes.Twitter;
            _DescriptiveName = "Twitter";
            this.Initialize(host, tokenpath);
        }

        public override string CookieString { get { return "@twitter.com"; } }

        ~RzTwitter()
        {
            this.Clean();
        }

        public override void Clean() { }

        /// <summary>
        /// Runs only from Disconnected; OnPageLoadCompleted sets Connected while the modal window
        /// is open, and afterwards the access token and secret are written to the token file.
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

                    if (_State == RzSharingStates.Connected && TwitterWrapper.AccessTokenResponse != null)
                    {
                        if (_TokenFile == null) { _TokenFile = new TokenFile(); }
                        _TokenFile.AccessToken = TwitterWrapper.AccessTokenResponse.Token;
                        _TokenFile.AccessTokenSecret = TwitterWrapper.AccessTokenResponse.TokenSecret;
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
                return TwitterWrapper.PostWithMediaAsync(imagepath, text, monitor, this);
            }
            return null;
        }

        protected override void ProcessLocalToken()
        {
            // Both token and secret are needed to sign uploads, so a file missing either leaves
            // the state Disconnected.
            if (_TokenFile != null && String.IsNullOrEmpty(_TokenFile.AccessToken) == false && String.IsNullOrEmpty(_TokenFile.AccessTokenSecret) == false)
            {
                TwitterWrapper.SetLocalTokens(_TokenFile.AccessToken, _TokenFile.AccessTokenSecret);
                this.ChangeState(RzSharingStates.Connected);
            }
        }


        //---------------------------------------------------------------------

        public override void OpenAuthenticateSite(IRzShareBrowser browser)
        {
            if (browser == null) { return; }

            try
            {
                // callback address does not matter for desktop app
                TwitterWrapper.RequestTokenResponse = Twitterizer.OAuthUtility.GetRequestToken(PelleVexSettings.TwitterKey, PelleVexSettings.TwitterSecret, TwitterWrapper.callbackAddy);
                // The authenticate URL is the configured prefix followed by the request token.
                string url = PelleVexSettings.TwitterAuthenticateAddressPrefix + TwitterWrapper.RequestTokenResponse.Token;
                browser.Navigate(url);
            }
            catch (Win32Exception e1)
            {
                ZallaRio.WriteLine(e1.Message);
            }
            catch (Exception e1)
            {
                // Sets _State directly, so OnConnectionStateChanged is not raised.
                this._State = RzSharingStates.Disconnected;
                ZallaRio.WriteLine(e1.Message);
            }
        }

        // Update token state depending on web page results
        public override void OnPageLoadCompleted(IRzShareBrowser browser, string url)
        {
            object doc2 = browser.GetDocument();
            if (browser == null || doc2 == null) { return; }

            // The URL is lower-cased before matching, so the configured addresses only match when
            // written in lower case.
            url = url.ToLower();
            if (url.StartsWith(PelleVexSettings.TwitterAuthenticateAddress) || url.StartsWith(PelleVexSettings.TwitterAuthorizeAddress))
            {
                const string PINSTRING = "<div id=\"oauth_pin\">";

                // Read the PIN
                IHTMLDocument2 doc = doc2 as IHTMLDocument2;
                if (doc != null)
                {
                    string html = "";

                    int pinStart = -1;

                    try
                    {
                        html = doc.body.innerHTML;
                    }
                    catch (Exception e1)
                    {
                        ZallaRio.WriteLine("ERROR: Could not parse twitter page: " + e1.Message);
                    }

                    // LastIndexOf gives -1 when the marker is missing, making pinStart one less
                    // than PINSTRING.Length and failing the check below; if reading innerHTML
                    // failed, html is empty and takes this path.
                    pinStart = html.LastIndexOf(PINSTRING) + PINSTRING.Length;
                    if (pinStart >= PINSTRING.Length) // Found
                    {
                        string pinOnly = html.Substring(pinStart);
                        // Keeps the first run of digits after the marker; e.g. "\n
                        // <code>4721093</code></div>" gives "4721093".
                        string pinResult = Regex.Replace(pinOnly, @"(?s)[^0-9]*([0-9]+).*", "$1").Trim();

                        if (String.IsNullOrWhiteSpace(pinResult) == false)
                        {
                            // If the exchange throws, the state stays as it was and the window
                            // stays open.
                            try
                            {
                                this.SetTwitterToken(pinResult);
                                browser.CloseBrowser();
                                this.ChangeState(RzSharingStates.Connected);
                            }
                            catch (Exception e1)
                            {
                                ZallaRio.WriteLine("ERROR: Failed to authenticate Twitter: " + e1.Message);
                            }
                        }
                    }
                }
            }
        }

        // Update token state depending on web page results
        public override void OnPageNavigated(IRzShareBrowser browser, Uri url) {}


        //---------------------------------------------------------------------

        protected void SetTwitterToken(string pin)
        {
            TwitterWrapper.pin = pin;
            TwitterWrapper.AccessTokenResponse = Twitterizer.OAuthUtility.GetAccessToken(PelleVexSettings.TwitterKey, PelleVexSettings.TwitterSecret, TwitterWrapper.RequestTokenResponse.Token, pin);
            TwitterWrapper.screenName = TwitterWrapper.AccessTokenResponse.ScreenName.ToString();
            TwitterWrapper.SetLocalTokens();
        }
    }
}
