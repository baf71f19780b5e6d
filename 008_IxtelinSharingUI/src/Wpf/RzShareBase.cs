/*
 * Shared connection logic for one sharing service. It tracks a Connected or Disconnected state and
 * raises OnConnectionStateChanged only on a real change. Tokens are kept in a TokenFile at the
 * path given to Initialize. Subclass constructors call Initialize; if the file exists it is loaded
 * and the subclass's ProcessLocalToken restores the session. Disconnect deletes the file and
 * clears the service's cookies. The browser callback methods are empty hooks that subclasses
 * override to drive sign-in.
 */
using System;
using System.Linq;
using System.Windows;
using Ixtelin.DataTracking.Logs;
using System.IO;

namespace Ixtelin.Sharing.UI.Wpf
{
    public abstract class RzShareBase : IRzShareHost
    {
        protected RzSharingStates _State = RzSharingStates.Disconnected;
        protected RzSharingTypes _SharingType;
        protected string _DescriptiveName = "";

        protected Window _Host;
        protected TokenFile _TokenFile;
        protected string _TokenPath = "";

        public event EventHandler OnConnectionStateChanged;
        /// <summary>
        /// Called by Initialize right after a saved token file loads; the subclass turns a usable
        /// token into the Connected state.
        /// </summary>
        protected abstract void ProcessLocalToken();

        public RzSharingStates State { get { return _State; } }
        protected RzSharingTypes SharingType { get { return _SharingType; } }

        public virtual string CookieString { get { return ""; } }

        public void ClearCookies(string cookiedomain)
        {
            try
            {
                IECookie.ClearCookies(cookiedomain);
            }
            catch (Exception e1)
            {
                ZallaRio.WriteLine("ERROR: Clearing cookies: " + e1.Message);
            }
        }

        public Window Host { get { return _Host; } set { _Host = value; } }

        public abstract void Clean();

        public virtual void Connect() { }

        /// <summary>
        /// The token file is removed before the state change, so listeners see Disconnected only
        /// after it is gone; cookies are cleared in every case, even when not connected.
        /// </summary>
        public virtual void Disconnect()
        {
            if (_State == RzSharingStates.Connected)
            {
                try
                {
                    RemoveTokenFile();
                    ChangeState(RzSharingStates.Disconnected);
                }
                catch (Exception e1)
                {
                    Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("ERROR: Error when disconnecting from " + _DescriptiveName + " - " + e1.Message);
                }
            }
            ClearCookies(CookieString);
        }

        public virtual void OnSessionExpired()
        {
            this.Disconnect();
        }

        public abstract ICancellableTask Post(string imagepath, string text, IRzShareProgressMonitor monitor);

        /// <summary>
        /// The event fires only on a real change, so a repeated Connected call raises nothing.
        /// </summary>
        protected void ChangeState(RzSharingStates state)
        {
            if (state != _State)
            {
                _State = state;
                if (OnConnectionStateChanged != null) { OnConnectionStateChanged(this, new EventArgs()); }
            }
        }

        protected void SaveTokenFile()
        {
            // Only a Connected session is written, and only when a token path was given; the
            // directory is created first.
            if (_State == RzSharingStates.Connected)
            {
                if (_TokenFile == null) { _TokenFile = new TokenFile(); }
                if (String.IsNullOrEmpty(_TokenPath) == false && _TokenFile != null)
                {
                    Directory.CreateDirectory( Path.GetDirectoryName( _TokenPath ) );
                    TokenFile.Save(_TokenFile, _TokenPath);
                }
            }
        }

        protected void Initialize(Window host, string tokenpath)
        {
            _Host = host;
            _TokenPath = tokenpath;

            if (File.Exists(_TokenPath))
            {
                _TokenFile = TokenFile.Load(_TokenPath);
            ProcessLocalToken();
            }
        }

        protected void RemoveTokenFile()
        {
            if (File.Exists(_TokenPath)) { File.Delete(_TokenPath); }
        }

        public virtual void OpenAuthenticateSite(IRzShareBrowser browser) { }

        // Update token state depending on web page results
        public virtual void OnPageLoadCompleted(IRzShareBrowser browser, string url) { }

        // Update token state depending on web page results
        public virtual void OnPageNavigated(IRzShareBrowser browser, Uri url) { }
    }
}
