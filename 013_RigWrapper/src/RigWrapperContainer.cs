using System;
using System.Runtime.InteropServices;

namespace ObvaNo
{
    // The container side of RigWrapper: creating the browser window and the calls made on it.
    public unsafe partial class RigWrapper
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_MAXIMIZE = 3;
        private const int SW_RESTORE = 9;
        private const int GCL_HICON = -14;
        private const int GCL_HICONSM = -34;
        private const uint IMAGE_ICON = 1;
        private const uint LR_LOADFROMFILE = 0x10;
        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        private double m_zoom = 1.0;

        public RigWrapper(int id)
        {
            _id = id;
            logger.Debug("RigWrapper[{0}]:#", _id);
        }

        public virtual IntPtr CreateContainerExtra(string url, bool tbar)
        {
            logger.Debug("RigWrapper[{0}]:CreateContainerExtra url={1}, tbar={2}", _id, url, tbar);
            m_url = url;

            // The callback table lives in unmanaged memory because the container keeps a pointer
            // to it. The GCHandle in Receiver keeps the RigCallbacks object alive until
            // ReleaseUnmanaged frees both.
            IIGL_Callbacks* cb = (IIGL_Callbacks*)Marshal.AllocHGlobal(sizeof(IIGL_Callbacks));
            *cb = new IIGL_Callbacks();
            cb->Receiver = GCHandle.ToIntPtr(GCHandle.Alloc(new RigCallbacks(this)));
            m_cb = (IntPtr)cb;

            // The URL goes to the container as a UTF-8 buffer that is freed in the finally block,
            // even if the call throws.
            IntPtr narrowUrl = Marshal.StringToCoTaskMemUTF8(url);
            try
            {
                m_hWnd = (IntPtr)NativeMethods.IGL_CreateContainer((sbyte*)narrowUrl, cb);
            }
            finally
            {
                Marshal.FreeCoTaskMem(narrowUrl);
            }
            m_intPtrWnd = m_hWnd;

            // The taskbar mode is applied only when a window was created. On failure the method
            // returns IntPtr.Zero.
            if (m_hWnd != IntPtr.Zero)
            {
                if (tbar)
                {
                    NativeMethods.IGL_SetTaskBarContainer(m_hWnd);
                }
                else
                {
                    NativeMethods.IGL_SetNoTaskBarContainer(m_hWnd);
                }
            }
            return m_intPtrWnd;
        }

        public virtual void MaxmiseRestoreWindow()
        {
            tagWINDOWPLACEMENT placement = new tagWINDOWPLACEMENT();
            // GetWindowPlacement needs length set to the structure size before the call.
            placement.length = sizeof(tagWINDOWPLACEMENT);
            NativeMethods.GetWindowPlacement(m_hWnd, &placement);

            // Only a normal window is maximized. Any other state, such as maximized or minimized,
            // is restored.
            int cmd = (placement.showCmd == SW_SHOWNORMAL) ? SW_MAXIMIZE : SW_RESTORE;
            logger.Debug("RigWrapper[{0}]:MaxmiseRestoreWindow showCmd={1}", _id, cmd);
            NativeMethods.ShowWindow(m_hWnd, cmd);
        }

        public virtual void FlashWindow(bool flash)
        {
            logger.Debug("RigWrapper[{0}]:FlashWindow flash={1}", _id, flash);
            m_flashWindow = flash;

            FLASHWINFO info = new FLASHWINFO();
            info.cbSize = (uint)sizeof(FLASHWINFO);
            info.hwnd = m_hWnd;
            // Flashes until the window comes to the foreground (uCount is UInt32.MaxValue). With
            // flash false, FLASHW_STOP and a count of 0 stop it.
            info.dwFlags = flash ? (FLASHW_ALL | FLASHW_TIMERNOFG) : FLASHW_STOP;
            info.uCount = flash ? UInt32.MaxValue : 0;
            NativeMethods.FlashWindowEx(&info);
        }

        public virtual void UpdateWindowIcon(UInt32 dpi)
        {
            // The DPI is stored even when no icon is set or no window exists yet.
            m_dpi = dpi;
            if (String.IsNullOrEmpty(m_iconPath) || m_hWnd == IntPtr.Zero)
            {
                return;
            }
            logger.Debug("RigWrapper[{0}]:UpdateWindowIcon dpi={1}", _id, dpi);

            // Sizes are 32 and 16 pixels at 96 DPI, in integer division. At 144 DPI they become 48
            // and 24.
            int big = (int)(32 * dpi / 96);
            int small = (int)(16 * dpi / 96);
            fixed (char* path = m_iconPath)
            {
                IntPtr icon = (IntPtr)NativeMethods.LoadImageW(IntPtr.Zero, path, IMAGE_ICON, big, big, LR_LOADFROMFILE);
                IntPtr smallIcon = (IntPtr)NativeMethods.LoadImageW(IntPtr.Zero, path, IMAGE_ICON, small, small, LR_LOADFROMFILE);
                if (icon != IntPtr.Zero)
                {
                    NativeMethods.SetClassLongW(m_hWnd, GCL_HICON, (int)icon);
                }
                if (smallIcon != IntPtr.Zero)
                {
                    NativeMethods.SetClassLongW(m_hWnd, GCL_HICONSM, (int)smallIcon);
                }
                m_iconHandle = icon;
            }
        }

        public virtual int GetWindowPos(ref int x, ref int y, ref int cx, ref int cy, ref double zoom)
        {
            x = m_xpos;
            y = m_ypos;
            cx = m_width;
            cy = m_height;
            zoom = m_zoom;
            return 0;
        }

        public void SetZoom(double scale)
        {
            logger.Debug("RigWrapper[{0}]:SetZoom scale={1}", _id, scale);
            m_zoom = scale;
            // The zoom is stored before the browser check, so GetWindowPos reports it even without
            // a browser.
            CefBrowser* browser = (CefBrowser*)NativeMethods.IGL_GetBrowser(m_hWnd);
            if (browser != null)
            {
                // The zoom level is the base-1.2 logarithm of the scale. A scale of 1.0 gives
                // level 0, and 1.44 gives level 2.
                browser->GetHost()->SetZoomLevel(Math.Log(scale, 1.2));
            }
        }

        protected void raise_InGameStateChangedEvent(IntPtr hWnd, bool inGameState)
        {
            if (InGameStateChangedEvent != null)
            {
                InGameStateChangedEvent(hWnd, inGameState);
            }
        }

        protected void raise_LoadingStateChangedEvent(IntPtr hWnd, bool isLoading, bool canGoBack, bool canGoForward)
        {
            if (LoadingStateChangedEvent != null)
            {
                LoadingStateChangedEvent(hWnd, isLoading, canGoBack, canGoForward);
            }
        }

        protected void raise_WindowResizeEvent(IntPtr hWnd, int x, int y, int width, int height)
        {
            if (WindowResizeEvent != null)
            {
                WindowResizeEvent(hWnd, x, y, width, height);
            }
        }

        // ~RigWrapper: the managed side, then what !RigWrapper releases
        public void ReleaseManaged()
        {
            logger.Debug("RigWrapper[{0}]:ReleaseManaged", _id);
            ReleaseUnmanaged();
        }

        // !RigWrapper: the container window and the callback table given to it
        public void ReleaseUnmanaged()
        {
            logger.Debug("RigWrapper[{0}]:ReleaseUnmanaged", _id);
            if (m_hWnd != IntPtr.Zero)
            {
                // The window is destroyed before its callback table is freed, so it never holds a
                // freed table.
                NativeMethods.IGL_DestroyContainer(m_hWnd);
            }
            if (m_cb != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(((IIGL_Callbacks*)m_cb)->Receiver).Free();
                Marshal.FreeHGlobal(m_cb);
                // Resetting m_cb keeps a second call from freeing the handle and table twice.
                m_cb = IntPtr.Zero;
            }
        }
    }
}
