// Stands in for the Win32 and CEF types and the IGL callback table that the overlay library's functions name.
using System;
using System.Runtime.InteropServices;

public struct HWND__ { public int unused; }

public struct HMONITOR__ { public int unused; }

public struct tagPOINT { public int x; public int y; }

public struct tagRECT { public int left; public int top; public int right; public int bottom; }

[StructLayout(LayoutKind.Sequential)]
public struct tagMONITORINFO { public int cbSize; public tagRECT rcMonitor; public tagRECT rcWork; public uint dwFlags; }

[StructLayout(LayoutKind.Sequential)]
public struct tagWINDOWPLACEMENT { public int length; public int flags; public int showCmd; public tagPOINT ptMinPosition; public tagPOINT ptMaxPosition; public tagRECT rcNormalPosition; }

[StructLayout(LayoutKind.Sequential)]
public struct FLASHWINFO { public uint cbSize; public IntPtr hwnd; public uint dwFlags; public uint uCount; public uint dwTimeout; }

/// <summary>Window attributes of the overlay library (their values are not in the repository; RigWrapper2 passes 1 for
/// "resizable" (CEF_RESIZABLE), so "no activate in game" takes another).</summary>
public enum IGL_WIN_ATTRIBUTE : uint
{
    IGL_WIN_ATTR_NOACTIVATE_INGAME = 2
}

/// <summary>CEF browser of a container window.</summary>
public unsafe struct CefBrowser
{
    public CefBrowserHost* Host;

    public CefBrowserHost* GetHost() { return Host; }
}

/// <summary>CEF browser host: keeps the zoom level it is given.</summary>
public struct CefBrowserHost
{
    public double ZoomLevel;

    public void SetZoomLevel(double zoomLevel) { ZoomLevel = zoomLevel; }

    public double GetZoomLevel() { return ZoomLevel; }
}

/// <summary>
/// The callback table a container is created with (IIGL_Callbacks): the receiver of the events (a GCHandle) and
/// the window's size bounds (min/max tracking size).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct IIGL_Callbacks
{
    public IntPtr Receiver;
    public int MinX;
    public int MaxX;
    public int MinY;
    public int MaxY;
}

/// <summary>The events the overlay library raises on a container's callback table.</summary>
public unsafe interface IIGL_CallbackReceiver
{
    void OnHotkey(IntPtr hWnd, int id, int mods, int vkey);
    void OnKeyPressed(IntPtr hWnd, uint nMsg, ushort usVKey);
    void OnMouseButton(IntPtr hWnd, ushort usButton, ushort usState);
    void OnOverlayInputMode(IntPtr hWnd, bool enabled);
    void OnLoadingStateChange(CefBrowser* browser, bool isLoading, bool canGoBack, bool canGoForward);
    void OnLoadStart(CefBrowser* browser);
    void OnLoadEnd(CefBrowser* browser, int httpStatusCode);
    void OnLoadError(CefBrowser* browser, int errorCode, string errorText, string failedUrl);
    void OnInGameStateChange(IntPtr hWnd, CefBrowser* browser, bool inGameState, IntPtr hGameWindow);
    void OnDestroyed(IntPtr hWnd);
    void OnWindowResize(IntPtr hWnd, int x, int y, int width, int height);
    void OnPositionChanged(IntPtr hWnd, int x, int y);
    void OnDpiChanged(IntPtr hWnd, int width, int height, uint dpi);
    bool OnBeforePopup(CefBrowser* browser, string targetUrl);
}
