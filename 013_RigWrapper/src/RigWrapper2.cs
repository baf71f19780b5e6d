/*
 * Positions and scales one browser window that lives either in a game overlay or on the desktop,
 * keeping a separate physical rectangle for each mode. Callers work in logical units.
 * SetWindowLogicalPos multiplies by m_scale and stores the result through SetPosition, while
 * GetWindowPos divides back. m_scale stays 1 until the first finished page load, when
 * OnLoadingStateChange asks the native side for the desktop scale factor and reapplies the saved
 * rectangle. Later DPI, display and mode changes go through UpdateWindowPos. It rescales both
 * rectangles in UpdateWindowsRect and then moves the window.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ObvaNo
{
	public unsafe partial class RigWrapper2 : RigWrapper
	{
		private const int SW_MINIMIZE = 6;
		private const uint CEF_RESIZABLE = 1;

		/// <summary>
		/// Every field is reset inside try; if anything throws, finally runs base.Dispose(true) so
		/// the base part is not left half built. m_scale starts at 1, so logical and physical units
		/// match until a load completes.
		/// </summary>
		public RigWrapper2(int id, [MarshalAs(UnmanagedType.U1)] bool monitorDpiAware) : base(id)
		{
			m_monitorDpiAware   = monitorDpiAware;
			bool success = false;
			try
			{
				logger.Debug("RigWrapper2[{0}]:#", _id);
				m_desktopX          = 0;
				m_desktopY          = 0;
				m_desktopWidth      = 0;
				m_desktopHeight     = 0;
				m_inGameX			= 0;
				m_inGameY			= 0;
				m_inGameWidth		= 0;
				m_inGameHeight		= 0;
				m_outGameX			= 0;
				m_outGameY			= 0;
				m_outGameWidth		= 0;
				m_outGameHeight		= 0;
				m_hasSetOutGamePos	= false;
				m_hasSetInGameSetPos= false;
				m_inGameState		= false;
				m_scale				= 1;
				m_hMonitor			= null;
				m_loadComplete      = false;
				m_alpha				= -1;
				m_isMinimiseOutGame = false;
				m_hideWindowInTimeOut = false;
				m_isBrowserReady	= false;
				m_center			= false;
				// Zero differs from any DPI a display reports, so the first OnDpiChanged or
				// OnDisplayChanged after the browser is ready takes effect.
				m_dpi				= 0;
				m_resizable			= true;
				success				= true;
			}
			finally 
			{
				if (!success)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Each path logs first and runs the base dispose in finally, so base cleanup still happens
		/// if logging throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					OnDestroy();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					OnFinalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}

		private void OnDestroy()
		{
			logger.Debug("RigWrapper2[{0}]:~", _id);
		}

		private void OnFinalize()
		{
			logger.Debug("RigWrapper2[{0}]:~", _id);
		}

		/// <summary>
		/// Unhooks and drops the timer before the base termination, so later ticks no longer call
		/// OnTimedEvent.
		/// </summary>
		public override void Term()
		{
			logger.Debug("RigWrapper2[{0}]:Term", _id);
			if (m_timer != null)
			{
				m_timer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimedEvent);
				m_timer = null;
			}
			base.Term();
		}

		public override IntPtr CreateContainerWithZoom(string url, int x, int y, int width, int height, uint flags, [MarshalAs(UnmanagedType.U1)] bool center)
		{
			// One-shot timer (AutoReset false) with a 200 ms interval; it is created here but not
			// started, and OnTimedEvent stops it again when it fires.
			m_timer = new System.Timers.Timer(200);
			m_timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
			m_timer.AutoReset = false;
			
			// m_flags must be set before SetWindowLogicalPos below, which passes it to
			// SetWindowPos; every later move reuses it.
			m_flags				= flags;
			m_center			= center;
			// The in-game state is read before the container is made because it decides tbar,
			// which is true only outside the game.
			m_inGameState       = NativeMethods.IGL_GetInGameState();

			bool tbar = !m_inGameState;

			IntPtr ret = CreateContainerExtra(url, tbar);
			logger.Debug("RigWrapper2[{0}]:CreateContainerWithZoom x={1},y={2} cx={3},cy={4} center={5}, ingame={6}, url={7}", _id, x, y, width, height, center, m_inGameState, url);
			// UpdateMonitorDimension runs with dpi 0 before SetWindowLogicalPos, which reads the
			// m_desktop fields when centering.
			UpdateMonitorDimension(x, y, 0u);
			SetWindowLogicalPos(x, y, width, height, flags, center);
			return ret;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetAlpha(int alpha)
		{
			logger.Debug("RigWrapper2[{0}]:SetAlpha {1}", _id, alpha);
			IntPtr hWnd = m_hWnd;
			if (hWnd == IntPtr.Zero)
				return false;
			
			// The alpha is stored even when not applied, so OnTimedEvent can apply it later. While
			// m_hideWindowInTimeOut is set, the call returns false without touching the window.
			// With no window handle, nothing is stored.
			m_alpha = alpha;
			if (m_hideWindowInTimeOut == true)
				return false;

			return NativeMethods.IGL_SetAlpha(hWnd, (byte)alpha);
		}

		public override void MinimiseWindow()
		{
			logger.Debug("RigWrapper2[{0}]:MinimiseWindow", _id);
			// Outside the game the window is really minimised, and the flag is remembered so
			// OnWindowResize and OnInGameStateChange can restore or re-minimise it; in game it is
			// only hidden.
			if (m_inGameState == false)
			{
				m_isMinimiseOutGame = true;
				NativeMethods.ShowWindow(m_hWnd, SW_MINIMIZE);
			}
			else
			{
				HideWindow();
			}
		}

		public override void MaximiseWindow()
		{
			MaxmiseRestoreWindow();
		}

		public override void RestoreWindow()
		{
			MaxmiseRestoreWindow();
		}

		public override void SetWindowLogicalPos(int x, int y, int cx, int cy, uint flags, [MarshalAs(UnmanagedType.U1)] bool center)
		{
			logger.Debug("RigWrapper2[{0}]:SetWindowLogicalPos x={1}, y={2}, cx={3}, cy={4}, center={5}, ingame={6}", _id, x,y,cx,cy,center, m_inGameState);
			bool ingame = m_inGameState;
			
			if (ingame && center)
			{
				x = 0;
				y = 0;
			}

			if (m_resizable == false)
			{
				m_hasSetInGameSetPos = false;
				m_hasSetOutGamePos = false;
			}

			// Logical to physical by truncating multiplication: at scale 1.5 a width of 800
			// becomes 1200, and x = 101 becomes 151.
			double scale = m_scale;
			int cxPhys   = (int)(cx * scale);
			int cyPhys   = (int)(cy * scale);
			int xPhys    = (int)(x  * scale);
			int yPhys    = (int)(y  * scale);
			
			// Centering replaces the origin with the middle of the stored desktop area. A desktop
			// 1920 wide at x 0 with cxPhys 1200 gives xPhys = (1920 - 1200) / 2 = 360.
			if (center == true)
			{
				xPhys  = (m_desktopWidth  - cxPhys)/2 + m_desktopX;
				yPhys  = (m_desktopHeight - cyPhys)/2 + m_desktopY;
			}
			// The physical rectangle is saved for the current mode before the move, so
			// GetWindowPos and later mode switches read it.
			SetPosition(xPhys, yPhys, cxPhys, cyPhys, ingame);
			NativeMethods.SetWindowPos(m_hWnd, null, xPhys, yPhys, cxPhys, cyPhys, m_flags);
		}

		/// <summary>
		/// Converts the current mode's stored physical rectangle to logical units by dividing by
		/// m_scale and truncating; for example, 300 at scale 1.5 gives 200. zoom receives the scale
		/// itself, and the return value is 0 in every case.
		/// </summary>
		public override int GetWindowPos(ref int x, ref int y, ref int cx, ref int cy, ref double zoom)
		{
			if (m_inGameState == true)
			{
				logger.Debug("RigWrapper2[{0}]:GetWindowPos inGameX={1}, inGameY={2}, inGameWidth={3}, inGameHeight={4}",
					_id, m_inGameX, m_inGameY, m_inGameWidth, m_inGameHeight);
				x  = (int)(m_inGameX /m_scale);
				y  = (int)(m_inGameY /m_scale);
				cx = (int)(m_inGameWidth /m_scale);
				cy = (int)(m_inGameHeight /m_scale);
			}
			else
			{
				logger.Debug("RigWrapper2[{0}]:GetWindowPos outGameX={1}, outGameY={2}, outGameWidth={3}, outGameHeight={4}",
					_id, m_outGameX, m_outGameY, m_outGameWidth, m_outGameHeight);
				x  = (int)(m_outGameX /m_scale);
				y  = (int)(m_outGameY /m_scale);
				cx = (int)(m_outGameWidth /m_scale);
				cy = (int)(m_outGameHeight /m_scale);
			}
			zoom = m_scale;
			logger.Debug("RigWrapper2[{0}]:GetWindowPos x={1}, y={2}, width={3}, height={4}, scale={5} ingame={6}",
			     _id, x, y, cx, cy, m_scale, m_inGameState);
			return 0;
		}

		public override void SetWindowMinMax(int minX, int minY, int maxX, int maxY)
		{
			logger.Debug("RigWrapper2[{0}]:SetWindowMinMax min={1},{2} max={3},{4}", _id, minX, minY, maxX, maxY);
			
			// Reads the logical rectangle and scale, raises the width or height only when it is
			// below the minimum, and moves the window only if something grew. At scale 1.25, cx
			// 300 with minX 400 becomes 400 and is sent as 500. The maximum never shrinks the
			// window here; it only goes to SetMinMax in physical units.
			int cx = 0; int cy = 0; int x = 0; int y = 0; double scale = 0;
			bool resize  = false;
			GetWindowPos(ref x, ref y, ref cx, ref cy, ref scale);
			if (minX > cx)
			{
				cx     = minX;
				resize = true;
			}
			if (minY > cy)
			{
				cy     = minY;
				resize = true;
			}
			if (resize)
			{
				NativeMethods.SetWindowPos(m_hWnd, null, (int)(x *scale), (int)(y *scale), (int)(cx *scale), (int)(cy *scale), m_flags);
			}
			NativeMethods.SetMinMax(m_cb, (int)(minX *scale), (int)(minY *scale), (int)(maxX *scale), (int)(maxY *scale));
		}

		public override void SetWindowAttribute(uint attr, [MarshalAs(UnmanagedType.U1)] bool set)
		{
			base.SetWindowAttribute(attr, set);
			// Only attribute CEF_RESIZABLE (1) changes m_resizable; the base call sees every
			// attribute first.
			if (CEF_RESIZABLE == attr)
			{
				m_resizable = set;
			}
			bool resizable = m_resizable;
			if (resizable == false)
			{
				m_hasSetInGameSetPos = false;
				m_hasSetOutGamePos = false;
			}
			logger.Debug("RigWrapper2[{0}]:SetWindowAttribute resizable={1}", _id, resizable);
		}

		public override void OnInGameStateChange([MarshalAs(UnmanagedType.U1)] bool inGameState)
		{
			// Nothing happens unless the state really flips.
			if (m_inGameState != inGameState)
			{
				logger.Debug("RigWrapper2[{0}]:OnInGameStateChange inGameState={1}, isMinimise={2}", _id, inGameState, m_isMinimiseOutGame);
				m_inGameState = inGameState;
				// The taskbar entry is removed in game and restored on the desktop before
				// listeners are told of the change.
				if (inGameState == true)
				{
					NativeMethods.IGL_SetNoTaskBarContainer(m_hWnd);
				}
				else
				{
					NativeMethods.IGL_SetTaskBarContainer(m_hWnd);
				}
				raise_InGameStateChangedEvent(m_intPtrWnd, inGameState);
				
				// A window minimised on the desktop before entering the game is minimised again on
				// return.
				if (!m_inGameState && m_isMinimiseOutGame)
				{
					logger.Debug("RigWrapper2[{0}]:OnInGameStateChange set to minimise", _id);
					NativeMethods.ShowWindow(m_hWnd, SW_MINIMIZE);
				}

				// Rescales both rectangles for m_dpi and moves the window to the new mode's
				// rectangle when that rectangle has a size.
				UpdateWindowPos(m_dpi, m_inGameState);
				
				if (m_inGameState == true)
				{
					// On first entry into a mode with no stored size, the other mode's physical
					// size is copied and centered. Dividing by m_scale first is needed because
					// SetWindowLogicalPos multiplies by it again.
					if (m_inGameHeight == 0 && m_inGameWidth == 0)
					{
						int width  = m_outGameWidth;
						int height = m_outGameHeight;
						m_inGameWidth  = width;
						m_inGameHeight = height;
						SetWindowLogicalPos(0, 0, (int)(width/m_scale), (int)(height/m_scale), m_flags, true);
					}
				}
				else
				{
					if (m_outGameHeight == 0 && m_outGameWidth == 0)
					{
						int width  = m_inGameWidth;
						int height = m_inGameHeight;
						m_outGameWidth  = width;
						m_outGameHeight = height;
						SetWindowLogicalPos(0, 0, (int)(width/m_scale), (int)(height/m_scale), m_flags, true);
					}
				}
			}
		}

		public override void OnLoadingStateChange(CefBrowser* browser, [MarshalAs(UnmanagedType.U1)] bool isLoading, [MarshalAs(UnmanagedType.U1)] bool canGoBack, [MarshalAs(UnmanagedType.U1)] bool canGoForward)
		{
			logger.Debug("RigWrapper2[{0}]:OnLoadingStateChange isLoading={1}", _id, isLoading);
			if (!isLoading)
			{
				// Only the first finished load reconfigures the window; later finishes and all
				// loading starts just raise the event at the end.
				if (m_loadComplete)
					return;

				m_loadComplete      = true;
				m_inGameState       = NativeMethods.IGL_GetInGameState();
				m_isBrowserReady    = true;
				// The old scale is kept because the stored rectangles are still physical at that
				// scale. Dividing by it gives logical units that SetWindowLogicalPos multiplies by
				// the new m_scale, so going from 1.0 to 1.5 turns an 800 wide window into 1200.
				double scale        = m_scale;
				// In game the scale is read at the origin; otherwise it is read at the stored
				// desktop position.
				double gameScale    = GetScale(m_inGameState == true ? 0 : m_outGameX, m_inGameState == true ? 0 : m_outGameY, m_dpi);
				m_scale             = gameScale;

				logger.Debug("RigWrapper2[{0}]:OnLoadingStateChange InGameState={1}, scale={2}", _id, m_inGameState, gameScale);

				SetZoom(m_scale);

				if (m_inGameState == true)
				{
					int width   = m_inGameWidth;
					int height  = m_inGameHeight;
					int xScaled = (int)(m_inGameX /scale);
					int yScaled = (int)(m_inGameY /scale);
					// Nothing is moved while the mode has no stored size.
					if (width > 0 && height > 0)
					{
						SetWindowLogicalPos(xScaled, yScaled, (int)(width/scale), (int)(height/scale), m_flags, m_center);
					}
				}
				else
				{
					int width   = m_outGameWidth;
					int height  = m_outGameHeight;
					int xScaled = (int)(m_outGameX /scale);
					int yScaled = (int)(m_outGameY /scale);
					if (width > 0 && height > 0)
					{
						SetWindowLogicalPos(xScaled, yScaled, (int)(width/scale), (int)(height/scale), m_flags, m_center);
					}
				}
			}
			raise_LoadingStateChangedEvent(m_intPtrWnd, isLoading, canGoBack, canGoForward);
		}

		public override void OnWindowResize(int x, int y, int width, int height)
		{
			logger.Debug("RigWrapper2[{0}]:OnWindowResize {1},{2} width={3}, height={4} InGameState={5}", _id, x, y, width, height, m_inGameState);
			bool ingame = m_inGameState;
			// A resize while the desktop-minimise flag is set counts as the restore. The flag
			// clears, and the window returns to the saved desktop rectangle, which the reported
			// size does not overwrite, and no event is raised. Otherwise the reported rectangle
			// becomes the current mode's stored one.
			if (!ingame && m_isMinimiseOutGame)
			{
				m_isMinimiseOutGame = false;
				NativeMethods.SetWindowPos(m_hWnd, null, m_outGameX, m_outGameY, m_outGameWidth, m_outGameHeight, m_flags);
			}
			else
			{
				SetPosition(x,y,width,height,ingame);
				raise_WindowResizeEvent(m_intPtrWnd, x, y, width, height);
			}
		}

		public override void OnDisplayChanged(int width, int height, int dpi)
		{
			logger.Debug("RigWrapper2[{0}]:OnDisplayChanged width={1}, height={2}, dpi={3}, m_dpi={4}", _id, width, height, dpi, m_dpi);
			// Acts only on a new DPI once the browser is ready, and only if the process is not
			// monitor DPI aware or the window is in game. Otherwise m_dpi stays unchanged, so a
			// later call with the same value can still act.
			if (m_dpi != dpi)
			{
				if (m_isBrowserReady)
				{
					if (m_monitorDpiAware == false || m_inGameState == true)
					{
						m_dpi = dpi;
						UpdateWindowPos(dpi, m_inGameState);
					}
				}
			}
		}

		public override void OnDpiChanged(int width, int height, uint dpi)
		{
			logger.Debug("RigWrapper2[{0}]:OnDpiChanged width={1}, height={2}, dpi={3}, m_dpi={4}, m_isBrowserReady={5}", _id, width, height, dpi, m_dpi, m_isBrowserReady);
			// Unlike OnDisplayChanged, this reacts for any ready browser. m_dpi is updated first
			// so UpdateWindowPos and GetScale read the new value.
			if (m_dpi != (int)dpi)
			{
				if (m_isBrowserReady)
				{
					m_dpi = (int)dpi;
					base.OnDpiChanged(width, height, dpi);
					UpdateWindowPos(m_dpi, m_inGameState);
				}
			}
		}

		public override void OnSetFocus()
		{
			logger.Debug("RigWrapper2[{0}]:OnSetFocus", _id);
			base.OnSetFocus();
		}

		public override void OnNotifyPositionChanged(int x, int y)
		{
			base.OnNotifyPositionChanged(x, y);
		}

		/// <summary>
		/// Records a physical rectangle in the in-game or desktop slot; the slot, not the live
		/// window, is what GetWindowPos and mode switches read.
		/// </summary>
		private void SetPosition(int x, int y, int cx, int cy, [MarshalAs(UnmanagedType.U1)]     bool ingame)
		{
			
			if (ingame == true)
			{
				m_inGameX      = x;
				m_inGameY      = y;
				m_inGameWidth  = cx;
				m_inGameHeight = cy;
				logger.Debug("RigWrapper2[{0}]:SetPosition InGame x={1}, y={2}, cx={3}, cy={4} ",
					_id, m_inGameX, m_inGameY, m_inGameWidth, m_inGameHeight);
			}
			else
			{
				m_outGameX      = x;
				m_outGameY      = y;
				m_outGameWidth  = cx;
				m_outGameHeight = cy;
				logger.Debug("RigWrapper2[{0}]:SetPosition OutGame x={1}, y={2}, cx={3}, cy={4} ",
					_id, m_outGameX, m_outGameY, m_outGameWidth, m_outGameHeight);
			}
		}

		/// <summary>
		/// Runs on a timer thread. It applies the stored m_alpha and, when m_hideWindowInTimeOut is
		/// set, clears it and minimises, which in game means hiding.
		/// </summary>
		private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
		{
			logger.Trace("RigWrapper2[{0}]:OnTimedEvent", _id);
			m_timer.Stop();
			NativeMethods.IGL_SetAlpha(m_hWnd, (byte)m_alpha);
			if (m_hideWindowInTimeOut == true)
			{
				m_hideWindowInTimeOut = false;
				MinimiseWindow();
			}
		}

		/// <summary>
		/// Desktop area used for centering and passed to IGL_GetDesktopScaleFactor.
		/// </summary>
		private int m_desktopWidth;
		private int m_desktopHeight;
		private int m_desktopX;
		private int m_desktopY;
		
		private uint m_flags;
		/// <summary>
		/// Physical pixels per logical unit; it stays 1 until the first finished load.
		/// </summary>
		private double m_scale;
		private HMONITOR__* m_hMonitor;
		private bool m_loadComplete;
		private int m_alpha;
		private bool m_inGameState;

		/// <summary>
		/// Physical pixels, with one rectangle for in game and one for the desktop.
		/// </summary>
		private int m_inGameX;
		private int m_inGameY;
		private int m_inGameWidth;
		private int m_inGameHeight;
		
		private int m_outGameX;
		private int m_outGameY;
		private int m_outGameWidth;
		private int m_outGameHeight;

		private bool m_hasSetInGameSetPos;
		private bool m_hasSetOutGamePos;
		private bool m_isMinimiseOutGame;
		private bool m_hideWindowInTimeOut;
		private System.Timers.Timer m_timer;

		private bool m_monitorDpiAware;
		private bool m_isBrowserReady;
		private bool m_center;
		private int  m_dpi;
		private bool m_resizable;

		/// <summary>
		/// Rounds to three decimals, with halves of positive values rounded up: 1.23456 becomes
		/// 1234.56, then 1235, then 1.235.
		/// </summary>
		private double round(double val)
		{
			val *= 1000;
			if (val < 0)
				return Math.Ceiling(val - 0.5);
			
			return Math.Floor(val + 0.5) / 1000.0;
		}

		/// <summary>
		/// When the scale changed, both stored rectangles are rescaled by new over old, so from 1.0
		/// to 1.5 an 800 wide rectangle becomes 1200. m_scale is overwritten last because every
		/// formula divides by the old value. On the desktop the rescaled rectangle is also
		/// recentered on the desktop area.
		/// </summary>
		private void UpdateWindowsRect(int dpi)
		{
			logger.Debug("RigWrapper2[{0}]:UpdateWindowsRect dpi={1}", _id, dpi);

			// As in OnLoadingStateChange, the scale is taken at the origin in game and at the
			// stored position on the desktop.
			int x = 0;
			int y = 0;
			if (m_inGameState == false)
			{
				x   = m_outGameX;
				y   = m_outGameY;
			}
			double scale = GetScale(x, y, dpi);

			if (scale != m_scale)
			{
				SetZoom(scale);
				m_inGameX       = (int)(( m_inGameX     *scale)/m_scale);
				m_inGameY       = (int)(( m_inGameY     *scale)/m_scale);
				m_inGameWidth   = (int)(( m_inGameWidth *scale)/m_scale);
				m_inGameHeight  = (int)(( m_inGameHeight*scale)/m_scale);
			
				m_outGameX      = (int)(( m_outGameX    *scale)/m_scale);
				m_outGameY      = (int)(( m_outGameY    *scale)/m_scale);
				int outWidth    = m_outGameWidth;
				int outHeight   = m_outGameHeight;
				outWidth        = (int)(( outWidth  *scale)/m_scale);
				outHeight       = (int)(( outHeight *scale)/m_scale);
				m_outGameWidth  = outWidth;
				m_outGameHeight = outHeight;
				if (!m_inGameState)
				{
					m_outGameX  = (m_desktopWidth - outWidth)/2 + m_desktopX;
					m_outGameY  = (m_desktopHeight - outHeight)/2 + m_desktopY;
				}
				m_scale         = scale;
			
				logger.Debug("RigWrapper2[{0}]:UpdateWindowsRect InGame x={1}, y={2}, cx={3}, cy={4}, scale={5} ",
					_id, m_inGameX, m_inGameY, m_inGameWidth, m_inGameHeight, scale);
				logger.Debug("RigWrapper2[{0}]:UpdateWindowsRect OutGame x={1}, y={2}, cx={3}, cy={4} scale={5}",
					_id, m_outGameX, m_outGameY, m_outGameWidth, m_outGameHeight, m_scale);
			}
			
		}

		/// <summary>
		/// UpdateMonitorDimension runs first with the given point and dpi. The native factor is
		/// then computed from m_dpi and the desktop size and rounded to three decimals.
		/// </summary>
		private double GetScale(int x, int y, int dpi)
		{
			UpdateMonitorDimension(x, y, (uint)dpi);
			double desktopScale = round(NativeMethods.IGL_GetDesktopScaleFactor((uint)m_dpi, m_desktopWidth,  m_desktopHeight));
			return desktopScale;
		}
		
		/// <summary>
		/// Moves the window to the given mode's stored physical rectangle, using the flags saved in
		/// CreateContainerWithZoom.
		/// </summary>
		private void ApplyWindowPos([MarshalAs(UnmanagedType.U1)]     bool inGame)
		{
			logger.Debug("RigWrapper2[{0}]:ApplyWindowPos", _id);
			if (inGame == true)
			{
				logger.Debug("RigWrapper2[{0}]:SetWindowPos x={1}, y={2}, cx={3}, cy={4}, scale={5}",
				    _id, m_inGameX, m_inGameY, m_inGameWidth, m_inGameHeight, m_scale);
				NativeMethods.SetWindowPos(m_hWnd, null, m_inGameX, m_inGameY, m_inGameWidth, m_inGameHeight, m_flags);
			}
			else
			{
				logger.Debug("RigWrapper2[{0}]:SetWindowPos x={1}, y={2}, cx={3}, cy={4}, scale={5}",
					_id, m_outGameX, m_outGameY, m_outGameWidth, m_outGameHeight, m_scale);
				NativeMethods.SetWindowPos(m_hWnd, null, m_outGameX, m_outGameY, m_outGameWidth, m_outGameHeight, m_flags);
			}
		}

		/// <summary>
		/// Rescales first, then moves the window only when the current mode's rectangle has a
		/// nonzero width and height, so an unset mode does not shrink the window to 0 by 0.
		/// </summary>
		private void UpdateWindowPos(int dpi, [MarshalAs(UnmanagedType.U1)]     bool inGame)
		{
			logger.Debug("RigWrapper2[{0}]:UpdateWindowPos dpi={1}, inGame={2}", _id, dpi, inGame);
			UpdateWindowsRect(dpi);

			int height;
			bool ingame = m_inGameState;
			int width = ingame ? m_inGameWidth : m_outGameWidth;
			height = ingame ? m_inGameHeight : m_outGameHeight;
			if (width > 0 && height > 0)
			{
				ApplyWindowPos(inGame);
			}
		}
	}
}
