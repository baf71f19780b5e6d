/*
 * Works out the work area and DPI of the monitor nearest a point and stores them in the wrapper's
 * fields, then logs them. The work area is kept as an origin plus a size.
 */
using System;

namespace ObvaNo
{
	public unsafe partial class RigWrapper2
	{
		/// <summary>
		/// These are the Win32 values for "nearest monitor" in MonitorFromPoint and for horizontal
		/// logical pixels per inch in GetDeviceCaps.
		/// </summary>
		private const uint MONITOR_DEFAULTTONEAREST = 2;
		private const int LOGPIXELSX = 88;

		// The work area of the monitor at (x, y), and its dpi when none is given.
		public void UpdateMonitorDimension(int x, int y, uint dpi)
		{
			tagPOINT pt;
			pt.x = x;
			pt.y = y;
			m_hMonitor = NativeMethods.MonitorFromPoint(pt, MONITOR_DEFAULTTONEAREST);

			tagMONITORINFO info = new tagMONITORINFO();
			// GetMonitorInfoW requires cbSize to be set before the call.
			info.cbSize = sizeof(tagMONITORINFO);
			// If the call fails, the desktop fields keep their earlier values, but m_hMonitor has
			// already been updated.
			if (NativeMethods.GetMonitorInfoW(m_hMonitor, &info) != 0)
			{
				m_desktopX      = info.rcWork.left;
				m_desktopY      = info.rcWork.top;
				// The work area excludes taskbars. For example, left 0 and right 1920 give a width
				// of 1920, and top 0 and bottom 1040 give a height of 1040.
				m_desktopWidth  = info.rcWork.right - info.rcWork.left;
				m_desktopHeight = info.rcWork.bottom - info.rcWork.top;
			}

			// A dpi of 0 means none was given, so the screen's logical DPI is used, for example 96
			// at 100 % scaling or 144 at 150 %.
			if (dpi == 0)
			{
				// GetDC with a null window returns the whole screen's context, which is released
				// straight after the read.
				IntPtr dc = NativeMethods.GetDC(IntPtr.Zero);
				dpi = (uint)NativeMethods.GetDeviceCaps(dc, LOGPIXELSX);
				NativeMethods.ReleaseDC(IntPtr.Zero, dc);
			}
			m_dpi = (int)dpi;
			logger.Debug("RigWrapper2[{0}]:UpdateMonitorDimension x={1}, y={2}, width={3}, height={4}, dpi={5}", _id, m_desktopX, m_desktopY, m_desktopWidth, m_desktopHeight, m_dpi);
		}
	}
}
