/*
 * Win32 message codes and the struct that Windows fills for WM_GETMINMAXINFO, so a window
 * procedure can read or change size and position limits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace Ixtelin.WindowUtils {
    public static class WindowMessages {
        public const int WINDOWPOSCHANGING = 0x0046;
        public const int WMGETMINMAXINFO = 0x0024;

    }

    /// <summary>
    /// Sequential layout keeps the five POINT fields in native order, which marshaling depends on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }
}
