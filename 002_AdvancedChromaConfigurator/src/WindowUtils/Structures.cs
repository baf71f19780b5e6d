/*
 * Sequentially laid-out copies of the Win32 POINT, RECT and MONITORINFO structures, for passing to
 * native calls.
 */
using System.Runtime.InteropServices;

namespace Ixtelin.WindowUtils {
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class MONITORINFO {
        /// <summary>
        /// Starts as the marshaled size of the class, which is the size Win32 expects the caller to
        /// fill in.
        /// </summary>
        public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
        public RECT rcMonitor = new RECT();
        public RECT rcWork = new RECT();
        public int dwFlags = 0;
    }
}
