using System.Runtime.InteropServices;

namespace Ixtelin.Chroma.IPCManager
{
    /// <summary>
    /// Message ids are offsets from WM_APP, so they cannot clash with system-defined window
    /// messages.
    /// </summary>
    public static class RzConfiguratorMessenger
    {
        #region unmanaged side
        /// <summary>WM_APP is the base message for all application defined messages.</summary>
        /// <remarks>http://msdn.microsoft.com/en-us/library/windows/desktop/ms644930.aspx#system_defined</remarks>
        public const int WM_APP              = 0x8000;

        /// <summary>IxtelinChroma define message</summary>
        public const int RZCHROMA_MSG        = WM_APP + 4000; // message to the C#

        /// <summary>IxtelinChroma define message</summary>
        public const int RZCHROMA_MSG_ADVANCEDPOPUP       = WM_APP + 4001; // message to C#, notify that Advanced Popup Pane need to show

        /// <summary>IxtelinChroma define message</summary>
        public const int RZCHROMA_MSG_CLOSE        = WM_APP + 4002; // message to C#, notify close
        #endregion

        /// <summary>
        /// Cdecl must match the native export, and the bool return is marshalled as a 4-byte Win32
        /// BOOL by default.
        /// </summary>
        [DllImport("Ixtelin.Chroma.IPC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RzChromaTest();
    }
}
