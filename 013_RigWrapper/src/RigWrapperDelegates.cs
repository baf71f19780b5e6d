/*
 * Declares public delegate types whose parameter lists all start with an IntPtr handle, followed
 * by event data. Several mirror an interface callback with that handle added in front.
 */
using System;
using System.Runtime.InteropServices;

namespace ObvaNo
{
    public delegate void Message(IntPtr hWnd, string name, object[] @params);

    /// <summary>
    /// dpi is int, matching OnDisplayChanged rather than the uint dpi of OnDpiChanged.
    /// </summary>
    public delegate void SreenInfo(IntPtr hWnd, int width, int height, int dpi);

    public delegate void MessageJson(IntPtr hWnd, string name, string action, string json);

    public delegate void WindowDestroyed(IntPtr hWnd);

    public delegate void MouseCursor(IntPtr hWnd, int x, int y);

    public delegate void LoadStatus(IntPtr hWnd);

    /// <summary>
    /// Carries only the numeric error, unlike OnLoadError, which also supplies error text and the
    /// failed URL.
    /// </summary>
    public delegate void LoadError(IntPtr hWnd, int error);

    public delegate void MouseButtonPressed(IntPtr hWnd, ushort usButton, ushort usState);

    public delegate void KeyPressed(IntPtr hWnd, uint nMsg, ushort usVKey);

    /// <summary>
    /// The U1 attribute keeps bool marshalled as one byte, the same layout the interface callbacks
    /// use.
    /// </summary>
    public delegate void OIMStateChange(IntPtr hWnd, [MarshalAs(UnmanagedType.U1)] bool enabled);

    public delegate void InGameChange(IntPtr hWnd, [MarshalAs(UnmanagedType.U1)] bool inGameState);

    public delegate void LoadingStateChanged(IntPtr hWnd, [MarshalAs(UnmanagedType.U1)] bool isLoading, [MarshalAs(UnmanagedType.U1)] bool canGoBack, [MarshalAs(UnmanagedType.U1)] bool canGoForward);

    public delegate void WindowResize(IntPtr hWnd, int x, int y, int width, int height);
}
