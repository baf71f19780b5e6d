/*
 * Base WPF window that hosts a WebBrowser for a sharing service's sign-in pages and forwards
 * browser events to an IRzShareHost. A subclass calls SetBrowser to hook LoadCompleted and
 * Navigated, and these reach the host through the virtual ProcessLoadCompleted and
 * ProcessNavigated. The host reads pages through GetDocument and ends the flow with CloseBrowser.
 * Closing the window clears the host's cookies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Reflection;


namespace Ixtelin.Sharing.UI.Wpf
{
    public abstract class RzAuthenticateWindowBase : Window, IRzShareBrowser
    {
        protected WebBrowser _Browser;
        protected IRzShareHost _ShareHost;
        protected bool _IsSilentSet = false;

        /// <summary>
        /// Uses reflection to reach the WebBrowser's private COM object and set its Silent
        /// property, which stops script error dialogs; if either the field or the object is missing
        /// it does nothing.
        /// </summary>
        protected void HideScriptErrors(WebBrowser wb, bool Hide)
        {
            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
            { 
                return; 
            }

            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
            { 
                return; 
            }

            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }

        protected void SetBrowser(WebBrowser browser)
        {
            if (browser != null)
            {
                _Browser = browser;
                _Browser.LoadCompleted += new LoadCompletedEventHandler(browser_LoadCompleted);
                _Browser.Navigated += new NavigatedEventHandler(browser_Navigated);
            }        
        }

        protected void browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Skips loads with no source and the about:blank page the window opens first,
            // comparing case-insensitively.
            if (_Browser.Source == null) { return; }

            string url = _Browser.Source.ToString();
            if (String.Compare(url, "about:blank", true) == 0) { return; }

            this.ProcessLoadCompleted(url);
        }

        protected void browser_Navigated(object sender, NavigationEventArgs e)
        {
            this.ProcessNavigated(e);
        }

        /// <summary>
        /// Clearing cookies on close means the next sign-in starts without a stored session.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            this.ClearCookies();
            base.OnClosed(e);
        }

        protected virtual void ProcessLoadCompleted(string url)
        {
            if (_ShareHost != null) { _ShareHost.OnPageLoadCompleted(this, url); }
        }

        protected virtual void ProcessNavigated(NavigationEventArgs e)
        {
            // While _IsSilentSet is false, each navigation sets Silent on the browser's COM object
            // again.
            if (_IsSilentSet == false && _Browser != null)
            {
                this.HideScriptErrors(_Browser, true);
            }

            if (_ShareHost != null) { _ShareHost.OnPageNavigated(this, e.Uri); }
        }

        public void ClearCookies()
        {
            if (_ShareHost != null)
            {
                IECookie.ClearCookies(_ShareHost.CookieString);
            }
        }

        public virtual void Navigate(string url)
        {
            if (_Browser != null) { _Browser.Navigate(new Uri(url)); }
        }

        public object GetDocument()
        {
            if (_Browser != null) { return _Browser.Document; }
            return null;
        }

        public void CloseBrowser()
        {
            this.Close();
        }
    }
}
