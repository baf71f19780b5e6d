/*
 * Passes the overlay library's callbacks on to the wrapper object given to the constructor. Each
 * method drops the window handle and most drop the browser pointer too; the arguments that remain
 * are forwarded, in some cases to wrapper methods with other names. The class is unsafe because
 * several callbacks take raw CefBrowser pointers. Only OnBeforePopup returns a value, and that
 * value is the wrapper's.
 */
using System;

namespace ObvaNo
{
    /// <summary>
    /// The callback table a container is created with: passes the overlay library's events on to the wrapper (RigOn*).
    /// </summary>
    internal unsafe class RigCallbacks : IIGL_CallbackReceiver
    {
        /// <summary>
        /// Every callback goes to this wrapper, which is fixed at construction.
        /// </summary>
        private readonly IRigWrapperCallbacks m_wrapper;

        public RigCallbacks(IRigWrapperCallbacks wrapper)
        {
            m_wrapper = wrapper;
        }

        public void OnHotkey(IntPtr hWnd, int id, int mods, int vkey) { m_wrapper.OnHotkeyNotification(id, mods, vkey); }

        public void OnKeyPressed(IntPtr hWnd, uint nMsg, ushort usVKey) { m_wrapper.OnKeyPressed(nMsg, usVKey); }

        public void OnMouseButton(IntPtr hWnd, ushort usButton, ushort usState) { m_wrapper.OnMouseButtonPressed(usButton, usState); }

        /// <summary>
        /// Overlay input mode changes arrive as OnOIMStateChange with only the enabled flag.
        /// </summary>
        public void OnOverlayInputMode(IntPtr hWnd, bool enabled) { m_wrapper.OnOIMStateChange(enabled); }

        /// <summary>
        /// This is the only callback that hands the raw browser pointer on to the wrapper.
        /// </summary>
        public void OnLoadingStateChange(CefBrowser* browser, bool isLoading, bool canGoBack, bool canGoForward) { m_wrapper.OnLoadingStateChange(browser, isLoading, canGoBack, canGoForward); }

        public void OnLoadStart(CefBrowser* browser) { m_wrapper.OnLoadStart(); }

        public void OnLoadEnd(CefBrowser* browser, int httpStatusCode) { m_wrapper.OnLoadEnd(httpStatusCode); }

        public void OnLoadError(CefBrowser* browser, int errorCode, string errorText, string failedUrl) { m_wrapper.OnLoadError(errorCode, errorText, failedUrl); }

        /// <summary>
        /// Only the in-game flag is passed on; the game window handle and the browser pointer are
        /// dropped.
        /// </summary>
        public void OnInGameStateChange(IntPtr hWnd, CefBrowser* browser, bool inGameState, IntPtr hGameWindow) { m_wrapper.OnInGameStateChange(inGameState); }

        public void OnDestroyed(IntPtr hWnd) { m_wrapper.OnWindowDestroy(); }

        public void OnWindowResize(IntPtr hWnd, int x, int y, int width, int height) { m_wrapper.OnWindowResize(x, y, width, height); }

        public void OnPositionChanged(IntPtr hWnd, int x, int y) { m_wrapper.OnNotifyPositionChanged(x, y); }

        public void OnDpiChanged(IntPtr hWnd, int width, int height, uint dpi) { m_wrapper.OnDpiChanged(width, height, dpi); }

        /// <summary>
        /// The library receives the wrapper's answer unchanged, so the wrapper decides whether the
        /// popup for targetUrl goes ahead.
        /// </summary>
        public bool OnBeforePopup(CefBrowser* browser, string targetUrl) { return m_wrapper.NotifyPopupRequested(targetUrl); }
    }
}
