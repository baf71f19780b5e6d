// Stands in for the native overlay library's exports (IGL_*, dll name lost) and for the Win32 calls (user32/gdi32/kernel32) the code makes on its windows.
using System;
using System.IO;
using System.Runtime.InteropServices;

public static unsafe class NativeMethods
{
    private const int SW_HIDE = 0, SW_SHOWMINIMIZED = 2, SW_MAXIMIZE = 3, SW_MINIMIZE = 6;
    private const uint SWP_NOSIZE = 1, SWP_NOMOVE = 2;
    private const int GCL_HICON = -14, GCL_HICONSM = -34;

    // ---- overlay ----
    public static bool IGL_EnableDpiAware(bool enable) { IGLHost.DpiAware = enable; return true; }

    public static bool IGL_InitGameCatcher() { bool first = !IGLHost.GameCatcherStarted; IGLHost.GameCatcherStarted = true; return first; }

    public static bool IGL_GetInGameState() { return IGLHost.InGame; }

    public static bool IGL_GetOverlayInputMode() { return IGLHost.OverlayInputMode; }

    public static bool IGL_SetOverlayInputMode(bool active)
    {
        if (!IGLHost.InGame) { return false; }
        IGLHost.OverlayInputMode = active;
        foreach (IGLWindow w in IGLHost.AllWindows()) { IGLHost.Receiver(w)?.OnOverlayInputMode(w.Handle, active); }
        return true;
    }

    public static bool IGL_GetGameResolution(int* width, int* height)
    {
        if (!IGLHost.InGame) { return false; }
        *width = IGLHost.GameWidth;
        *height = IGLHost.GameHeight;
        return true;
    }

    public static HWND__* IGL_GetInGameWindow() { return (HWND__*)IGLHost.GameWindow; }

    public static double IGL_GetDesktopScaleFactor(uint dpi, int width, int height)
    {
        // the page is laid out for 1280x700 logical pixels: dpi scale, reduced until it fits the desktop
        double scale = dpi / 96.0;
        if (scale * 1280.0 > width * 0.98) { scale = width * 0.98 / 1280.0; }
        if (scale * 700.0 > height) { scale = height / 700.0; }
        return scale;
    }

    // ---- containers ----
    public static HWND__* IGL_CreateContainer(sbyte* url, IIGL_Callbacks* callbacks)
    {
        IGLWindow w = IGLHost.NewWindow(Marshal.PtrToStringUTF8((IntPtr)url), callbacks);
        return (HWND__*)w.Handle;
    }

    public static void IGL_DestroyContainer(IntPtr hWnd) { IGLHost.CloseWindow(hWnd); }

    public static void* IGL_GetBrowser(IntPtr hWnd) { IGLWindow w = IGLHost.Find(hWnd); return w == null ? null : w.Browser; }

    public static bool IGL_UnregisterCallbacks(IntPtr hWnd, IntPtr callbacks)
    {
        IGLWindow w = IGLHost.Find(hWnd);
        if (w == null || (IntPtr)w.Callbacks != callbacks) { return false; }
        w.Callbacks = null;
        return true;
    }

    public static void SetMinMax(IntPtr callbacks, int minX, int minY, int maxX, int maxY)
    {
        IIGL_Callbacks* cb = (IIGL_Callbacks*)callbacks;
        cb->MinX = minX; cb->MinY = minY; cb->MaxX = maxX; cb->MaxY = maxY;
    }

    public static bool IGL_RegisterContainer(IntPtr hWnd) { return Set(hWnd, w => w.Registered = true); }

    public static bool IGL_UnregisterContainer(IntPtr hWnd) { return Set(hWnd, w => w.Registered = false); }

    public static bool IGL_SetAlpha(IntPtr hWnd, byte alpha) { return Set(hWnd, w => w.Alpha = alpha); }

    public static bool IGL_ShowWindow(IntPtr hWnd) { return Set(hWnd, w => w.Visible = true); }

    public static bool IGL_HideWindow(IntPtr hWnd) { return Set(hWnd, w => w.Visible = false); }

    public static bool IGL_SetTaskBarContainer(IntPtr hWnd) { return Set(hWnd, w => w.TaskBar = true); }

    public static bool IGL_SetNoTaskBarContainer(IntPtr hWnd) { return Set(hWnd, w => w.TaskBar = false); }

    public static bool IGL_SetInGamePosition(IntPtr hWnd, int x, int y) { return Set(hWnd, w => { w.InGameX = x; w.InGameY = y; }); }

    public static bool IGL_SetWindowAttribute(IntPtr hWnd, IGL_WIN_ATTRIBUTE attr, bool set) { return Set(hWnd, w => w.Attributes[attr] = set); }

    public static bool IGL_EnableBorders(IntPtr hWnd, bool enable) { return Set(hWnd, w => w.Borders = enable); }

    public static bool IGL_EnableDevtoolsAfterBrowserCreated(IntPtr hWnd) { return Set(hWnd, w => w.Devtools = true); }

    public static bool IGL_IngameBringWindowToTop(IntPtr hWnd)
    {
        if (!IGLHost.InGame) { return false; }
        return Set(hWnd, w => IGLHost.TopWindow = w.Handle);
    }

    public static bool IGL_RegisterHotKey(IntPtr hWnd, int id, uint mods, uint vk)
    {
        IGLWindow w = IGLHost.Find(hWnd);
        if (w == null || w.HotKeys.ContainsKey(id) || IGLHost.FindHotKey(mods, vk, out _) != null) { return false; }
        w.HotKeys[id] = new[] { mods, vk };
        return true;
    }

    public static bool IGL_UnregisterHotKey(IntPtr hWnd, int id)
    {
        IGLWindow w = IGLHost.Find(hWnd);
        return w != null && w.HotKeys.Remove(id);
    }

    // ---- Win32 on the containers ----
    public static int IsWindowVisible(IntPtr hWnd) { IGLWindow w = IGLHost.Find(hWnd); return w != null && w.Visible ? 1 : 0; }

    public static int ShowWindow(IntPtr hWnd, int cmd)
    {
        IGLWindow w = IGLHost.Find(hWnd);
        if (w == null) { return 0; }
        int wasVisible = w.Visible ? 1 : 0;
        if (cmd == SW_HIDE) { w.Visible = false; return wasVisible; }
        w.Visible = true;
        if (cmd == SW_MINIMIZE || cmd == SW_SHOWMINIMIZED) { w.ShowCmd = SW_SHOWMINIMIZED; }
        else if (cmd == SW_MAXIMIZE)
        {
            if (w.ShowCmd != SW_MAXIMIZE) { w.Normal = new[] { w.X, w.Y, w.Width, w.Height }; }
            w.ShowCmd = SW_MAXIMIZE;
            w.X = IGLHost.WorkArea.left; w.Y = IGLHost.WorkArea.top;
            w.Width = IGLHost.WorkArea.right - IGLHost.WorkArea.left; w.Height = IGLHost.WorkArea.bottom - IGLHost.WorkArea.top;
        }
        else
        {
            if (w.ShowCmd == SW_MAXIMIZE) { w.X = w.Normal[0]; w.Y = w.Normal[1]; w.Width = w.Normal[2]; w.Height = w.Normal[3]; }
            w.ShowCmd = 1;
        }
        return wasVisible;
    }

    public static int GetWindowPlacement(IntPtr hWnd, tagWINDOWPLACEMENT* placement)
    {
        IGLWindow w = IGLHost.Find(hWnd);
        if (w == null) { return 0; }
        placement->showCmd = w.ShowCmd;
        int[] n = w.ShowCmd == SW_MAXIMIZE ? w.Normal : new[] { w.X, w.Y, w.Width, w.Height };
        placement->rcNormalPosition = new tagRECT { left = n[0], top = n[1], right = n[0] + n[2], bottom = n[1] + n[3] };
        return 1;
    }

    public static int SetWindowPos(IntPtr hWnd, HWND__* hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
    {
        return SetWindowPos(hWnd, (IntPtr)hWndInsertAfter, x, y, cx, cy, flags);
    }

    /// <summary>
    /// SetWindowPos ignores hWndInsertAfter and every flag but no-move and no-size, and raises
    /// OnWindowResize even when neither changes; Win32 also reorders the window by hWndInsertAfter.
    /// </summary>
    public static int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
    {
        IGLWindow w = IGLHost.Find(hWnd);
        if (w == null) { return 0; }
        if ((flags & SWP_NOMOVE) == 0) { w.X = x; w.Y = y; }
        if ((flags & SWP_NOSIZE) == 0)
        {
            // the tracking size the callbacks give (WM_GETMINMAXINFO)
            if (w.Callbacks != null && w.Callbacks->MaxX > 0) { cx = Math.Min(Math.Max(cx, w.Callbacks->MinX), w.Callbacks->MaxX); }
            if (w.Callbacks != null && w.Callbacks->MaxY > 0) { cy = Math.Min(Math.Max(cy, w.Callbacks->MinY), w.Callbacks->MaxY); }
            w.Width = cx; w.Height = cy;
        }
        IGLHost.Receiver(w)?.OnWindowResize(w.Handle, w.X, w.Y, w.Width, w.Height);
        return 1;
    }

    public static int FlashWindowEx(FLASHWINFO* info)
    {
        IGLWindow w = IGLHost.Find(info->hwnd);
        if (w == null) { return 0; }
        int was = w.Flashing ? 1 : 0;
        w.Flashing = info->dwFlags != 0;
        return was;
    }

    /// <summary>
    /// LoadImageW only checks that the file exists and ignores hInst, type and fuLoad, while Win32
    /// actually loads the image.
    /// </summary>
    public static void* LoadImageW(IntPtr hInst, char* name, uint type, int cx, int cy, uint fuLoad)
    {
        string path = new string(name);
        return File.Exists(path) ? (void*)IGLHost.NewIcon(path, cx, cy) : null;
    }

    public static uint SetClassLongW(IntPtr hWnd, int index, int value)
    {
        IGLWindow w = IGLHost.Find(hWnd);
        if (w == null) { return 0; }
        IntPtr was = index == GCL_HICON ? w.Icon : w.SmallIcon;
        if (index == GCL_HICON) { w.Icon = (IntPtr)value; }
        if (index == GCL_HICONSM) { w.SmallIcon = (IntPtr)value; }
        return (uint)was;
    }

    /// <summary>
    /// GetDC always gives the fixed value 0xDC in this stub, whatever window is passed, unlike
    /// Win32, which returns a device context for that window.
    /// </summary>
    public static IntPtr GetDC(IntPtr hWnd) { return (IntPtr)0xDC; }

    /// <summary>
    /// GetDeviceCaps gives the monitor DPI for every index here, unlike Win32, which returns the
    /// capability that the index names.
    /// </summary>
    public static int GetDeviceCaps(IntPtr hdc, int index) { return (int)IGLHost.MonitorDpi; } // LOGPIXELSX / LOGPIXELSY

    public static int ReleaseDC(IntPtr hWnd, IntPtr hdc) { return 1; }

    /// <summary>
    /// GetCurrentThreadId gives the managed thread id here, unlike Win32, which returns the
    /// operating system's thread identifier; the two need not match.
    /// </summary>
    public static uint GetCurrentThreadId() { return (uint)Environment.CurrentManagedThreadId; }

    /// <summary>
    /// MonitorFromPoint ignores the point and the flags and always gives handle 1, unlike Win32,
    /// which returns the monitor that contains or is nearest the point.
    /// </summary>
    public static HMONITOR__* MonitorFromPoint(tagPOINT pt, uint flags) { return (HMONITOR__*)1; }

    public static int GetMonitorInfoW(HMONITOR__* hMonitor, tagMONITORINFO* info)
    {
        info->rcMonitor = IGLHost.MonitorArea;
        info->rcWork = IGLHost.WorkArea;
        info->dwFlags = 1;
        return 1;
    }

    private static bool Set(IntPtr hWnd, Action<IGLWindow> change)
    {
        IGLWindow w = IGLHost.Find(hWnd);
        if (w == null) { return false; }
        change(w);
        return true;
    }
}
