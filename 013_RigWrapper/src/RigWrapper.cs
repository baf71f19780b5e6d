/*
 * Wraps one native window that hosts a browser container. Window operations (show, hide, position,
 * alpha, hotkeys, attributes) are forwarded to NativeMethods using the handle in m_hWnd. Native
 * callbacks arrive through the IRigWrapperCallbacks and IRigJavascriptCallback methods and are
 * re-raised as C# events, each carrying m_intPtrWnd as the window identifier. The instance keeps
 * the last requested size and position, whether the container is registered, and the focus state
 * between calls. m_hWnd must be non-zero before RegisterContainer or SetAlpha do anything, and
 * OnWindowDestroy unregisters everything before clearing both handles.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using NLog;
using System.Runtime.ExceptionServices;

namespace ObvaNo
{
    public partial class RigWrapper : IRigWrapperCallbacks, IRigJavascriptCallback, IDisposable
    {
        /// <summary>
        /// Shared by all instances; every log line includes _id so output from several windows
        /// sharing this logger can be told apart.
        /// </summary>
        static protected Logger logger = LogManager.GetLogger("Cef");

        protected Int32 _id;
        /// <summary>
        /// m_hWnd is the handle passed to the native window calls, while m_intPtrWnd is what
        /// GetWindowHandle returns and what every event passes to subscribers; OnWindowDestroy sets
        /// both to zero.
        /// </summary>
        protected IntPtr m_hWnd;
        protected IntPtr m_intPtrWnd;
        /// <summary>
        /// Callback handle passed to SetMinMax and to IGL_UnregisterCallbacks when the window is
        /// destroyed.
        /// </summary>
        protected IntPtr m_cb;
        private IntPtr m_msgCallback;
        private IntPtr m_msgJsonCallback;

        /// <summary>
        /// Last size, position and flags given to SetWindowPos, read back by SetWindowMinMax. They
        /// start at zero, so until SetWindowPos runs, any positive minimum counts as larger than
        /// the window.
        /// </summary>
        private Int32 m_width = 0;
        private Int32 m_height = 0;
        private Int32 m_xpos = 0;
        private Int32 m_ypos = 0;
        private UInt32 m_flags = 0;
        private IntPtr m_iconHandle = IntPtr.Zero;
        private string m_url;
        /// <summary>
        /// Guards RegisterContainer and UnregisterContainer so each native call is made once per
        /// registration.
        /// </summary>
        private bool m_containerRegistered = false;
        /// <summary>
        /// When true, gaining focus triggers FlashWindow(false) in OnSetFocus.
        /// </summary>
        private bool m_flashWindow = false;
        private bool m_focus = false;
        private UInt32 m_dpi = 0u;
        private string m_iconPath;

        public event MessageJson MessageJsonEvent;
        public event Message MessageEvent;
        public event InGameChange InGameStateChangedEvent;
        public event KeyPressed KeyPressedEvent;
        public event MouseButtonPressed MouseButtonPressedEvent;
        public event MouseCursor MouseMovedEvent;
        public event WindowDestroyed WindowDestroyedEvent;
        public event MouseCursor LeftMouseMovedEvent;
        public event MouseCursor LeftMouseDownEvent;
        public event MouseCursor LeftMouseUpEvent;
        public event SreenInfo DisplayChangedEvent;
        public event LoadingStateChanged LoadingStateChangedEvent;
        public event WindowResize WindowResizeEvent;
        public event OIMStateChange OIMStateChangedEvent;
        public event LoadStatus OnLoadStartEvent;
        public event LoadStatus OnLoadEndEvent;
        public event LoadError OnLoadErrorEvent;

        public virtual int Initialize()
        {
            logger.Debug("RigWrapper[{0}]:Initialize", _id);
            return 0;
        }
        public virtual void Term()
        {
            logger.Debug("RigWrapper[{0}]:Term", _id);
        }

        public virtual Int32 GetId()
        {
            return _id;
        }

        public virtual IntPtr GetWindowHandle()
        {
            return m_intPtrWnd;
        }

        public virtual IntPtr CreateContainerWithZoom(string url, int x, int y, int width, int height, uint flags, bool center)
        {
            // The base version creates nothing and returns IntPtr.Zero; being virtual, a derived
            // class can supply the real behaviour.
            return IntPtr.Zero;
        }

        public virtual IntPtr CreateContainer(string url)
        {
            // Delegates to CreateContainerExtra with false as its second argument.
            return CreateContainerExtra(url, false);
        }

        /// <summary>
        /// Returns false without a native call when there is no window or the container is already
        /// registered. The flag is set before the native call, so if IGL_RegisterContainer returns
        /// false the container is still marked registered and later calls return false until
        /// UnregisterContainer runs.
        /// </summary>
        public virtual bool RegisterContainer()
        {
            if (m_hWnd == IntPtr.Zero)
            {
                return false;
            }
            if (m_containerRegistered)
            {
                return false;
            }
            logger.Debug("RigWrapper[{0}]:RegisterContainer", _id);
            m_containerRegistered = true;
            return NativeMethods.IGL_RegisterContainer(m_hWnd);
        }

        public virtual bool UnregisterContainer()
        {
            // Only the flag is checked here, not m_hWnd, so this still reaches the native call
            // while the handle is valid during OnWindowDestroy.
            if (m_containerRegistered == false)
            {
                return false;
            }
            logger.Debug("RigWrapper[{0}]:UnregisterContainer", _id);
            m_containerRegistered = false;
            return NativeMethods.IGL_UnregisterContainer(m_hWnd);
        }

        public virtual bool SetAlpha(int alpha)
        {
            logger.Debug("RigWrapper[{0}]:SetAlpha {1}", _id, alpha);
            if (m_hWnd == IntPtr.Zero)
            {
                return false;
            }
            // The cast keeps only the low byte in the default unchecked context, e.g. alpha 300
            // becomes 44 and -1 becomes 255.
            return NativeMethods.IGL_SetAlpha(m_hWnd, (byte)alpha);
        }

        public virtual bool ShowWindow()
        {
            logger.Debug("RigWrapper[{0}]:ShowWindow", _id);
            return NativeMethods.IGL_ShowWindow(m_hWnd);
        }

        public virtual bool HideWindow()
        {
            logger.Debug("RigWrapper[{0}]:HideWindow", _id);
            return NativeMethods.IGL_HideWindow(m_hWnd);
        }

        public virtual bool IsWindowVisible()
        {
            // The native result is an integer; any non-zero value is reported as visible.
            return NativeMethods.IsWindowVisible(m_hWnd) != 0;
        }

        public virtual void MinimiseWindow()
        {
            logger.Debug("RigWrapper[{0}]:MinimiseWindow", _id);
            NativeMethods.ShowWindow(m_hWnd, 6);
        }

        public virtual void MaximiseWindow()
        {
            // Maximise and restore both go through MaxmiseRestoreWindow, so the caller's choice of
            // method does not decide which happens.
            MaxmiseRestoreWindow();
        }

        public virtual void RestoreWindow()
        {
            MaxmiseRestoreWindow();
        }

        public virtual bool RegisterHotKey(Int32 id, UInt32 mods, UInt32 vk)
        {
            logger.Debug("RigWrapper[{0}]:RegisterHotKey id={1}", _id, id);
            return NativeMethods.IGL_RegisterHotKey(m_hWnd, id, mods, vk);
        }

        public virtual bool UnregisterHotKey(Int32 id)
        {
            logger.Debug("RigWrapper[{0}]:UnregisterHotKey id={1}", _id, id);
            return NativeMethods.IGL_UnregisterHotKey(m_hWnd, id);
        }

        public virtual bool SetInGamePosition(int x, int y)
        {
            return NativeMethods.IGL_SetInGamePosition(m_hWnd, x, y);
        }

        public virtual bool SetNoActivateInGame(bool noActivate)
        {
            return NativeMethods.IGL_SetWindowAttribute(m_hWnd, IGL_WIN_ATTRIBUTE.IGL_WIN_ATTR_NOACTIVATE_INGAME, noActivate);
        }

        public virtual bool IngameBringWindowToTop()
        {
            logger.Debug("RigWrapper[{0}]:IngameBringWindowToTop", _id);
            return NativeMethods.IGL_IngameBringWindowToTop(m_hWnd);
        }

        public virtual bool SetControlBrowserHeight(int height)
        {
            // Does nothing in the base class and always reports success.
            return true;
        }

        public virtual bool EnableBorders(bool enable)
        {
            return NativeMethods.IGL_EnableBorders(m_hWnd, enable);
        }

        public virtual bool EnableDevtoolsAfterBrowserCreated()
        {
            return NativeMethods.IGL_EnableDevtoolsAfterBrowserCreated(m_hWnd);
        }

        public virtual void SetWindowPos(int x, int y, int cx, int cy, uint flags)
        {
            logger.Debug("RigWrapper[{0}]:SetWindowPos x={1}, y={2}, width={3}, height={4}", _id, x, y, cx, cy);
            // The values are stored before the native call, so they record the request even if
            // SetWindowPos fails.
            m_flags = flags;

            m_width = cx;
            m_height = cy;
            m_xpos = x;
            m_ypos = y;
            NativeMethods.SetWindowPos(m_hWnd, IntPtr.Zero, x, y, cx, cy, flags);
        }
        public virtual void SetWindowLogicalPos(int x, int y, int cx, int cy, uint flags, bool center)
        {

        }

        /// <summary>
        /// Grows the window before applying the limits. For example, with a stored size of 300x200
        /// and min 400x250, minX exceeds the width, so SetWindowPos runs at the stored position
        /// with 400x250. With min 250x250, only minY exceeds the height, and the window is also set
        /// to exactly 250x250.
        /// </summary>
        public virtual void SetWindowMinMax(int minX, int minY, int maxX, int maxY)
        {
            logger.Debug("RigWrapper[{0}]:SetWindowMinMax min={1},{2} max={3},{4}", _id, minX, minY, maxX, maxY);
            bool doResize = false;
            if (minX > m_width) doResize = true;
            // Both dimensions are replaced by the minimums whenever either one is larger than the
            // stored size.
            if ((minY > m_height) || doResize) SetWindowPos(m_xpos, m_ypos, minX, minY, m_flags);

            // The limits are handed to the native side through m_cb after any resize has been
            // applied.
            NativeMethods.SetMinMax(m_cb, minX, minY, maxX, maxY);
        }

        public virtual void SetWindowAttribute(UInt32 attr, bool set)
        {
            logger.Debug("RigWrapper[{0}]:SetWindowAttribute attr={1}, set={2}", _id, attr, set);
            NativeMethods.IGL_SetWindowAttribute(m_hWnd, (IGL_WIN_ATTRIBUTE)attr, set);
        }

        public virtual void SetWindowIcon(string path)
        {
            logger.Debug("RigWrapper[{0}]:SetWindowIcon path={1}", _id, path);
            // Reads capability 88 from the device context of the whole screen (IntPtr.Zero) and
            // releases the context at once, before the icon work.
            IntPtr dc = NativeMethods.GetDC(IntPtr.Zero);
            var dpi = NativeMethods.GetDeviceCaps(dc, 88);
            NativeMethods.ReleaseDC(IntPtr.Zero, dc);
            // The path is kept on the instance; OnDpiChanged later calls UpdateWindowIcon again
            // with only a new dpi value.
            m_iconPath = path;
                UpdateWindowIcon((UInt32)dpi);
        }

        public virtual void OnJsonMessage(string name, string action, string json)
        {
            logger.Debug("RigWrapper[{0}]:OnJsonMessage action={1}", _id, action);
            // Like the other On* forwarders, this raises its event only when there is a
            // subscriber; otherwise the notification is logged or dropped.
            if (MessageJsonEvent != null)
            {
                MessageJsonEvent(m_intPtrWnd, name, action, json);
            }
        }

        public virtual void OnMessage(string name, object[] param)
        {
            if (MessageEvent != null)
            {
                MessageEvent(m_intPtrWnd, name, param);
            }
        }

        public virtual void OnInGameStateChange(bool inGameState)
        {
            logger.Debug("RigWrapper[{0}]:OnInGameStateChange inGameState={1}", _id, inGameState);
            if (InGameStateChangedEvent != null)
            {
                InGameStateChangedEvent(m_intPtrWnd, inGameState);
            }
        }

        public virtual void OnHotkeyNotification(int id, int mods, int vkey)
        {

        }

        public virtual void OnTouch(ulong ContactId, long LastX, long LastY, ulong Events)
        {

        }

        public virtual void OnKeyPressed(uint nMsg, ushort usVKey)
        {
            if (KeyPressedEvent != null)
            {
                KeyPressedEvent(m_intPtrWnd, nMsg, usVKey);
            }
        }

        public virtual void OnMouseButtonPressed(System.UInt16 usButton, System.UInt16 usState)
        {
            if (MouseButtonPressedEvent != null)
            {
                MouseButtonPressedEvent(m_intPtrWnd, usButton, usState);
            }
        }

        public virtual void OnServerStarting()
        {

        }

        public virtual void OnServerShuttingDown(bool bySetup)
        {

        }

        public virtual void OnServerHeartbeat(System.UInt32 tick)
        {

        }

        public virtual unsafe void OnLoadingStateChange(CefBrowser* browser, bool isLoading, bool canGoBack, bool canGoForward)
        {
            logger.Debug("RigWrapper[{0}]:OnLoadingStateChange isLoading={1}", _id, isLoading);
            if (LoadingStateChangedEvent != null)
            {
                LoadingStateChangedEvent(m_intPtrWnd, isLoading, canGoBack, canGoForward);
            }
        }

        /// <summary>
        /// The order matters: callbacks are unregistered and the container removed while m_hWnd is
        /// still valid, subscribers are told next, and only then are the handles cleared.
        /// </summary>
        public virtual void OnWindowDestroy()
        {
            logger.Debug("RigWrapper[{0}]:OnWindowDestroy threadid={1}", _id, NativeMethods.GetCurrentThreadId());
            NativeMethods.IGL_UnregisterCallbacks(m_hWnd, m_cb);

            // This is needed otherwise the container becomes orphaned and bad windows.
            // Window fire extinguisher uses the container list and will destroy the 
            // windows.
            this.UnregisterContainer();

            // Raised before m_intPtrWnd is cleared, so subscribers receive the real handle of the
            // window that went away.
            if (WindowDestroyedEvent != null)
            {
                WindowDestroyedEvent(m_intPtrWnd);
            }

            // After this, RegisterContainer and SetAlpha return false at once, because both check
            // for a zero m_hWnd.
            m_hWnd = IntPtr.Zero; //hwnd is a dodgy pointer now
            m_intPtrWnd = new IntPtr(0);
        }

        public virtual void OnDisplayChanged(int width, int height, Int32 dpi)
        {
        }

        public virtual void OnDpiChanged(int width, int height, UInt32 dpi)
        {
            // Reloads the icon for the new dpi; the width and height of the notification are not
            // used here.
            UpdateWindowIcon(dpi);
        }

        public virtual void OnLeftButtonDown(System.Int32 x, System.Int32 y)
        {
            logger.Debug("RigWrapper[{0}]:OnLeftButtonDown", _id);
            if (LeftMouseDownEvent != null)
            {
                LeftMouseDownEvent(m_intPtrWnd, x, y);
            }
        }

        public virtual void OnLeftButtonUp(System.Int32 x, System.Int32 y)
        {
            logger.Debug("RigWrapper[{0}]:OnLeftButtonUp", _id);
            if (LeftMouseUpEvent != null)
            {
                LeftMouseUpEvent(m_intPtrWnd, x, y);
            }
        }

        public virtual void OnLeftButtonMoved(System.Int32 x, System.Int32 y)
        {
            if (LeftMouseMovedEvent != null)
            {
                LeftMouseMovedEvent(m_intPtrWnd, x, y);
            }
        }

        public virtual void OnWindowResize(System.Int32 x, System.Int32 y, System.Int32 width, System.Int32 height)
        {
            logger.Debug("RigWrapper[{0}]:OnWindowResize {1},{2} width={3}, height={4}", _id, x, y, width, height);
            if (WindowResizeEvent != null)
            {
                WindowResizeEvent(m_intPtrWnd, x, y, width, height);
            }
        }

        public virtual void OnOIMStateChange(bool enabled)
        {
            if (OIMStateChangedEvent != null)
            {
                OIMStateChangedEvent(m_intPtrWnd, enabled);
            }
        }

        public virtual void OnDebug(string str)
        {
            logger.Trace("RigWrapper[{0}]:Debug {1}", _id, str);
        }

        /// <summary>
        /// Popups are never opened inside the container: the URL is handed to OpenUrlInBrowser and
        /// true is returned whether or not a browser actually opened.
        /// </summary>
        public virtual bool NotifyPopupRequested(string targetUrl)
        {
            logger.Debug("RigWrapper[{0}]:NotifyPopupRequested", _id);
            OpenUrlInBrowser(targetUrl);
            return true;
        }

        public virtual void OnAddressChange(string url)
        {
            logger.Debug("RigWrapper[{0}]:OnAddressChange url={1}", _id, url);
        }

        public virtual void OnStatusMessage(string value)
        {
            logger.Debug("RigWrapper[{0}]:OnStatusMessage msg={1}", _id, value);
        }

        public virtual void OnTitleChange(string title)
        {
            logger.Debug("RigWrapper[{0}]:OnTitleChange title={1}", _id, title);
        }

        public virtual void OnLoadEnd(int httpStatusCode)
        {
            logger.Debug("RigWrapper[{0}]:OnLoadEnd status={1}", _id, httpStatusCode);
            if (OnLoadEndEvent != null)
            {
                OnLoadEndEvent(m_intPtrWnd);
            }
        }

        /// <summary>
        /// Only the error code reaches subscribers; the error text is written to the log.
        /// </summary>
        public virtual void OnLoadError(int errorCode, string errorText, string failedUrl)
        {
            logger.Debug("RigWrapper[{0}]:OnLoadError code={1} msg={2}", _id, errorCode, errorText);
            if (OnLoadErrorEvent != null)
            {
                OnLoadErrorEvent(m_intPtrWnd, errorCode);
            }
        }

        public virtual void OnLoadStart()
        {
            logger.Debug("RigWrapper[{0}]:OnLoadStart", _id);
            if (OnLoadStartEvent != null)
            {
                OnLoadStartEvent(m_intPtrWnd);
            }
        }

        /// <summary>
        /// A focus gain calls FlashWindow(false) only when m_flashWindow is set.
        /// </summary>
        public virtual void OnSetFocus()
        {
            logger.Debug("RigWrapper[{0}]:OnSetFocus", _id);
            m_focus = true;
            if (m_flashWindow)
            {
                FlashWindow(false);
            }
        }

        public virtual void OnKillFocus()
        {
            logger.Debug("RigWrapper[{0}]:OnKillFocus", _id);
            m_focus = false;
        }

        public virtual void OnNotifyPositionChanged(int x, int y)
        {
            logger.Debug("RigWrapper[{0}]:OnNotifyPositionChanged x={1}, y={2}", _id, x, y);

        }

        /// <summary>
        /// Opens only absolute http or https URLs. Relative URLs, unparseable text and other
        /// schemes are logged and dropped, and any exception from starting the process is caught
        /// and logged, so callers never see a failure.
        /// </summary>
        void OpenUrlInBrowser(string url)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    logger.Debug("RigWrapper[{0}]:OpenUrlInBrowser rejected url", _id);
                    return;
                }
                // AbsoluteUri passes the parsed, normalised form rather than the raw input.
                // UseShellExecute is needed so the operating system opens the URL with its default
                // handler instead of treating it as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                logger.Debug(e.Message);
            }
        }

        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose(bool disposing)
        {
            // With disposing true only ReleaseManaged runs; with false only ReleaseUnmanaged runs.
            if (disposing)
            {
                ReleaseManaged();
            }
            else
            {
                ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Called after Dispose(true) so the garbage collector skips finalization for this
            // instance.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
