/*
 * Declares the callbacks an implementing class must supply for state, input, server, loading and
 * focus notifications. Every bool parameter, and the bool return of NotifyPopupRequested, is
 * marked MarshalAs U1. Each bool therefore crosses a native boundary as a single byte rather than
 * the default four-byte form, so the attributes must stay on any new bool members.
 */
using System.Runtime.InteropServices;

namespace ObvaNo
{
    interface IRigWrapperCallbacks
    {
        void OnInGameStateChange([MarshalAs(UnmanagedType.U1)] bool inGameState);

        void OnHotkeyNotification(int id, int mods, int vkey);

        void OnTouch(ulong ContactId, long LastX, long LastY, ulong Events);

        void OnKeyPressed(uint nMsg, ushort usVKey);

        void OnMouseButtonPressed(ushort usButton, ushort usState);

        void OnServerStarting();

        void OnServerShuttingDown([MarshalAs(UnmanagedType.U1)] bool bySetup);

        void OnServerHeartbeat(uint tick);

        /// <summary>
        /// unsafe is required because the first parameter is a raw CefBrowser pointer. Implementers
        /// must be compiled with unsafe code enabled.
        /// </summary>
        unsafe void OnLoadingStateChange(CefBrowser* browser, [MarshalAs(UnmanagedType.U1)] bool isLoading, [MarshalAs(UnmanagedType.U1)] bool canGoBack, [MarshalAs(UnmanagedType.U1)] bool canGoForward);

        void OnWindowDestroy();

        void OnDisplayChanged(int width, int height, int dpi);

        /// <summary>
        /// dpi is uint here but int in OnDisplayChanged, so one handler serving both needs an
        /// explicit conversion.
        /// </summary>
        void OnDpiChanged(int width, int height, uint dpi);

        void OnLeftButtonDown(int x, int y);

        void OnLeftButtonUp(int x, int y);

        void OnLeftButtonMoved(int x, int y);

        void OnWindowResize(int x, int y, int width, int height);

        void OnOIMStateChange([MarshalAs(UnmanagedType.U1)] bool enabled);

        void OnDebug(string str);

        /// <summary>
        /// The one-byte return marshalling must match what the native caller reads as the boolean
        /// result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool NotifyPopupRequested(string targetUrl);

        void OnAddressChange(string url);

        void OnStatusMessage(string value);

        void OnTitleChange(string title);

        void OnLoadEnd(int httpStatusCode);

        void OnLoadError(int errorCode, string errorText, string failedUrl);

        void OnLoadStart();

        void OnSetFocus();

        void OnKillFocus();

        void OnNotifyPositionChanged(int x, int y);
    }
}
