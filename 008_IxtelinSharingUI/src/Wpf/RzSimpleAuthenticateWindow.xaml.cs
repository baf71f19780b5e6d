/*
 * Modal sign-in window that shows a browser and lets the share host drive authentication. Execute
 * opens it owned by the host's window, blocks until it closes, and returns the host's State, which
 * the host changes from its page callbacks. On load the browser is hooked up and sent to
 * about:blank, then the host navigates it to its sign-in page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtelin.Sharing.UI.Wpf
{
    /// <summary>
    /// Simple authentication window means this is a non common authenticate window (like Twitter).
    /// </summary>
    public partial class RzSimpleAuthenticateWindow : RzAuthenticateWindowBase
    {
        /// <summary>
        /// Standard Win32 WM_CLOSE message id.
        /// </summary>
        static uint WM_CLOSE = 0x0010;

        public RzSimpleAuthenticateWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns Disconnected without showing a window when there is no host or no host window.
        /// </summary>
        static public RzSharingStates Execute(IRzShareHost sharehost)
        {
            if (sharehost == null || sharehost.Host == null)
            { 
                return RzSharingStates.Disconnected; 
            }

            RzSimpleAuthenticateWindow login = new RzSimpleAuthenticateWindow();            
            login.Owner = sharehost.Host;            
            login._ShareHost = sharehost;
            login.ShowDialog();
            return login._ShareHost.State;
        }

        private void RzAuthenticateWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetBrowser(browserMain);
            _Browser.Navigate(new Uri("about:blank"));
            if (_ShareHost != null)
            { 
                _ShareHost.OpenAuthenticateSite(this); 
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RzAuthenticateWindowBase_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_Unload(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the window when the hosted browser gets WM_CLOSE; handled stays false.
        /// </summary>
        private IntPtr browserMain_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_CLOSE)
            {
                this.Close();
            }

            return default(IntPtr); // IntPtr.Zero
        }
    }
}
