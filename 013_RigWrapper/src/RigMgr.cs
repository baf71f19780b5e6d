/*
 * Hands out browser window wrappers and forwards game-overlay queries to native IGL_ functions.
 * Its counters are static, so every manager in the process shares them. m_count numbers each
 * wrapper made by either GetRig method, and m_instance counts managers that have been created but
 * not disposed. Only a manager created while m_instance is zero calls IGL_EnableDpiAware. That
 * result is the value each later GetRig2 passes to its RigWrapper2.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ObvaNo
{
	public class RigMgr : IDisposable
	{
		public static RigMgr GetRigMgr()
		{
			return new RigMgr();
		}

		public RigWrapper GetRig()
		{
			// Post-increment numbering shared by GetRig and GetRig2: the first wrapper gets id 0
			// and the next gets 1, whichever method is called.
			int count = m_count;
			m_count++;
			return new RigWrapper(count);
		}

		public RigWrapper GetRig2()
		{
			int count = m_count;
			m_count++;
			return new RigWrapper2(count, m_monitorDpiAware);
		}

		private void OnFinalize()
		{
			m_instance--;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private RigMgr()
		{
			if (m_instance == 0)
			{
				m_monitorDpiAware = NativeMethods.IGL_EnableDpiAware(true);
			}
			m_instance++;
		}

		/// <summary>
		/// Both paths lower the shared instance count by one, so a manager created after all others
		/// are disposed enables DPI awareness again.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				m_instance--;
			}
			else
			{
				OnFinalize();
			}
		}

		private static bool m_monitorDpiAware;

		private static NLog.Logger logger = NLog.LogManager.GetLogger("Cef");

		private static int m_count;
		private static int m_instance;

		[return: MarshalAs(UnmanagedType.U1)]
		public bool InitGameCatcher()
		{
			bool ret = NativeMethods.IGL_InitGameCatcher();
			logger.Debug("RigMgr::InitGameCatcher returns {0}", ret);
			return ret;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetOverlayInputMode()
		{
			return NativeMethods.IGL_GetOverlayInputMode();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetOverlayInputMode([MarshalAs(UnmanagedType.U1)] bool active)
		{
			return NativeMethods.IGL_SetOverlayInputMode(active);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetInGameState()
		{
			return NativeMethods.IGL_GetInGameState();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetGameResolution(int* width, int* height)
		{
			return NativeMethods.IGL_GetGameResolution(width, height);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool EnableDpiAware([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			// The native result is dropped, the method returns true, and the stored
			// m_monitorDpiAware is left as it was.
			NativeMethods.IGL_EnableDpiAware(enable);
			return true;
		}

		public unsafe IntPtr GetInGameWindow()
		{
			return new IntPtr((void*)NativeMethods.IGL_GetInGameWindow());
		}
	}
}
