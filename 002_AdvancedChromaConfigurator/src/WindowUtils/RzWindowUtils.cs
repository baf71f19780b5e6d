using System;

using System.Runtime.InteropServices;

using System.Windows;

namespace Ixtelin.WindowUtils
{
	public static class RzWindowUtils
	{
		[DllImport("user32")]
		internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

		[DllImport("User32")]
		internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

		/// <summary>
		/// Adjusts the maximized size and position of a window to the work area of its monitor
		/// </summary>
		/// <param name="hwnd">handle of the window</param>
		/// <param name="lParam">pointer to the MINMAXINFO structure</param>
		public static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
		{
			MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

			// Adjust the maximized size and position to fit the work area of the correct monitor.
			int MONITOR_DEFAULTTONEAREST = 0x00000002;
			// Nearest monitor, so a window lying off every screen still gets a work area.
			IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

			if (monitor != IntPtr.Zero)
			{
				MONITORINFO monitorInfo = new MONITORINFO();
				GetMonitorInfo(monitor, monitorInfo);

				// Set the maximized size and position to fit the work area on the correct monitor
				RECT rcWorkArea = monitorInfo.rcWork;
				RECT rcMonitorArea = monitorInfo.rcMonitor;
				// Position is relative to the monitor's origin; a 40px taskbar on the left gives x
				// = 40.
				mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
				mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
				// A 1920x1080 monitor with a 40px bottom taskbar gives a 1920x1040 maximized size.
				mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
				mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
			}

			// The change only takes effect once written back to the memory lParam points to.
			Marshal.StructureToPtr(mmi, lParam, true);
		}
	}

}
