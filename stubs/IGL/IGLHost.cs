// Stands in for the overlay library's own state and for the things around it that raise its events: the Chromium
// renderer loading pages, the game starting and ending, the user pressing keys, closing windows, opening popups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>One container window the overlay library keeps.</summary>
public unsafe class IGLWindow
{
    public IntPtr Handle;
    public string Url;
    public bool Registered, Visible = true, TaskBar = true, Borders = true, Devtools, Flashing;
    public byte Alpha = 255;
    public int X, Y, Width, Height, InGameX, InGameY;
    public int ShowCmd = 1;
    public int[] Normal = new int[4];
    public IntPtr Icon, SmallIcon;
    public readonly Dictionary<IGL_WIN_ATTRIBUTE, bool> Attributes = new Dictionary<IGL_WIN_ATTRIBUTE, bool>();
    public readonly Dictionary<int, uint[]> HotKeys = new Dictionary<int, uint[]>();
    public IIGL_Callbacks* Callbacks;
    public CefBrowser* Browser;

    public double ZoomLevel { get { return Browser->GetHost()->GetZoomLevel(); } }
}

public static unsafe class IGLHost
{
    private static readonly Dictionary<IntPtr, IGLWindow> s_Windows = new Dictionary<IntPtr, IGLWindow>();
    private static readonly Dictionary<IntPtr, string> s_Icons = new Dictionary<IntPtr, string>();
    private static int s_NextHandle = 0x10000;

    public static bool DpiAware, GameCatcherStarted, InGame, OverlayInputMode;
    public static IntPtr GameWindow, TopWindow;
    public static int GameWidth, GameHeight;
    public static uint MonitorDpi = 96;
    public static tagRECT MonitorArea = new tagRECT { right = 1920, bottom = 1080 };
    public static tagRECT WorkArea = new tagRECT { right = 1920, bottom = 1040 };

    /// <summary>Forgets every window and the game (a new run).</summary>
    public static void Reset()
    {
        s_Windows.Clear();
        s_Icons.Clear();
        DpiAware = GameCatcherStarted = InGame = OverlayInputMode = false;
        GameWindow = TopWindow = IntPtr.Zero;
        GameWidth = GameHeight = 0;
        MonitorDpi = 96;
    }

    public static IGLWindow Find(IntPtr hWnd) { IGLWindow w; return s_Windows.TryGetValue(hWnd, out w) ? w : null; }

    public static IEnumerable<IGLWindow> AllWindows() { return s_Windows.Values.ToList(); }

    public static string IconPath(IntPtr icon) { string p; return s_Icons.TryGetValue(icon, out p) ? p : null; }

    internal static IntPtr NewIcon(string path, int cx, int cy) { IntPtr h = (IntPtr)(++s_NextHandle); s_Icons[h] = path + "|" + cx + "x" + cy; return h; }

    internal static IGLWindow NewWindow(string url, IIGL_Callbacks* callbacks)
    {
        IGLWindow w = new IGLWindow { Handle = (IntPtr)(++s_NextHandle), Url = url, Callbacks = callbacks };
        w.Browser = (CefBrowser*)Marshal.AllocHGlobal(sizeof(CefBrowser));
        w.Browser->Host = (CefBrowserHost*)Marshal.AllocHGlobal(sizeof(CefBrowserHost));
        w.Browser->Host->ZoomLevel = 0;
        s_Windows[w.Handle] = w;
        return w;
    }

    internal static IIGL_CallbackReceiver Receiver(IGLWindow w)
    {
        if (w == null || w.Callbacks == null || w.Callbacks->Receiver == IntPtr.Zero) { return null; }
        return GCHandle.FromIntPtr(w.Callbacks->Receiver).Target as IIGL_CallbackReceiver;
    }

    internal static IGLWindow FindHotKey(uint mods, uint vk, out int id)
    {
        foreach (IGLWindow w in s_Windows.Values)
        {
            foreach (var k in w.HotKeys) { if (k.Value[0] == mods && k.Value[1] == vk) { id = k.Key; return w; } }
        }
        id = 0;
        return null;
    }

    // ---- what happens around the library ----

    /// <summary>The renderer loads the window's page and finishes with the given HTTP status.</summary>
    public static void LoadPage(IntPtr hWnd, int httpStatus)
    {
        IGLWindow w = Find(hWnd);
        IIGL_CallbackReceiver r = Receiver(w);
        if (r == null) { return; }
        r.OnLoadingStateChange(w.Browser, true, false, false);
        r.OnLoadStart(w.Browser);
        r.OnLoadEnd(w.Browser, httpStatus);
        r.OnLoadingStateChange(w.Browser, false, false, false);
    }

    /// <summary>The renderer fails to load the window's page.</summary>
    public static void FailLoad(IntPtr hWnd, int errorCode, string errorText)
    {
        IGLWindow w = Find(hWnd);
        Receiver(w)?.OnLoadError(w.Browser, errorCode, errorText, w.Url);
    }

    /// <summary>A page asks for a popup; answers whether the callbacks handled it.</summary>
    public static bool RequestPopup(IntPtr hWnd, string url)
    {
        IGLWindow w = Find(hWnd);
        IIGL_CallbackReceiver r = Receiver(w);
        return r != null && r.OnBeforePopup(w.Browser, url);
    }

    /// <summary>A game starts: every window is told.</summary>
    public static void EnterGame(int width, int height)
    {
        InGame = true;
        GameWidth = width;
        GameHeight = height;
        GameWindow = (IntPtr)(++s_NextHandle);
        foreach (IGLWindow w in AllWindows()) { Receiver(w)?.OnInGameStateChange(w.Handle, w.Browser, true, GameWindow); }
    }

    /// <summary>The user presses a key combination; the window that registered it is told. Answers whether one had.</summary>
    public static bool PressHotKey(uint mods, uint vk)
    {
        int id;
        IGLWindow w = FindHotKey(mods, vk, out id);
        if (w == null) { return false; }
        Receiver(w)?.OnHotkey(w.Handle, id, (int)mods, (int)vk);
        return true;
    }

    /// <summary>A key goes down in the window.</summary>
    public static void PressKey(IntPtr hWnd, uint nMsg, ushort vk) { IGLWindow w = Find(hWnd); Receiver(w)?.OnKeyPressed(w.Handle, nMsg, vk); }

    /// <summary>The window is closed (by the user or by DestroyContainer).</summary>
    public static void CloseWindow(IntPtr hWnd)
    {
        IGLWindow w = Find(hWnd);
        if (w == null) { return; }
        Receiver(w)?.OnDestroyed(hWnd);
        s_Windows.Remove(hWnd);
        Marshal.FreeHGlobal((IntPtr)w.Browser->Host);
        Marshal.FreeHGlobal((IntPtr)w.Browser);
    }
}
