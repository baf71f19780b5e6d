using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Ixtelin.Stats.IPCManager
{
    /// <summary>
    /// Message ids and native entry points shared with ZenmeMex.IPC.dll; both sides must use the
    /// Cdecl calling convention.
    /// </summary>
    public static class RzConfiguratorMessenger
    {
        /// <summary>
        /// Start of the Windows range reserved for private application messages.
        /// </summary>
        public const int WM_APP = 0x8000;
        /// <summary>
        /// Base for all ids below, e.g. SYNAPSELOGIN = 0x8000 + 10000 + 2 = 42770.
        /// </summary>
        public const int ZENMEMEX_MSG = WM_APP + 10000;
        public const int ZENMEMEX_MSG_SYNAPSELOGOUT = ZENMEMEX_MSG + 1;
        public const int ZENMEMEX_MSG_SYNAPSELOGIN = ZENMEMEX_MSG + 2;
        public const int ZENMEMEX_MSG_SYNAPSECHANGELANGUAGE = ZENMEMEX_MSG + 3;
        public const int ZENMEMEX_MSG_SYNAPSESHUTDOWN = ZENMEMEX_MSG + 4;
        public const int ZENMEMEX_MSG_SYNCSTATUS = ZENMEMEX_MSG + 5;
        public const int ZENMEMEX_MSG_ENABLETRACKING = ZENMEMEX_MSG + 6;
        public const int ZENMEMEX_MSG_ENABLETRACKINGUPDATE = ZENMEMEX_MSG + 7;
        public const int ZENMEMEX_MSG_UPDATEMEASUREMENTSYSTEM = ZENMEMEX_MSG + 8;
        public const int ZENMEMEX_MSG_RESETDATA = ZENMEMEX_MSG + 9;
        public const int ZENMEMEX_MSG_REFRESHDATA = ZENMEMEX_MSG + 10;
        public const int ZENMEMEX_MSG_DELETEGAMEDATA = ZENMEMEX_MSG + 11;
        public const int ZENMEMEX_MSG_DEVICEPLUGIN = ZENMEMEX_MSG + 12;
        public const int ZENMEMEX_MSG_DEVICEPLUGOUT = ZENMEMEX_MSG + 13;
        /// <summary>
        /// Receivers match on the numeric value, so new ids go after the last offset and existing
        /// offsets must not shift.
        /// </summary>
        public const int ZENMEMEX_MSG_OPENFEEDBACK = ZENMEMEX_MSG + 14;

        /// <summary> 
        /// Enable or disable tracking
        /// </summary>
        /// <param name="enabled">Flag indicating if tracking should be enabled or disabled</param>
        [DllImport("ZenmeMex.IPC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean ZenmeMexEnableTracking([MarshalAs(UnmanagedType.I1)]Boolean enabled);

        /// <summary> 
        /// Enable or disable tracking
        /// </summary>
        /// <param name="enabled">Flag indicating if tracking should be enabled or disabled</param>
        [DllImport("ZenmeMex.IPC.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern Boolean ZenmeMexEnableTrackingUpdate([MarshalAs(UnmanagedType.I1)]Boolean enabled);

        /// <summary> 
        /// Update measurement system
        /// </summary>
        /// <param name="type">Measurement systemm type</param>
        [DllImport("ZenmeMex.IPC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean ZenmeMexUpdateMeasurementSystem([MarshalAs(UnmanagedType.I4)]int type);

        /// <summary>
        /// Reset all Ixtelin Stats data
        /// </summary>
        [DllImport("ZenmeMex.IPC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean ZenmeMexResetData();

        /// <summary>
        /// Refresh stats data
        /// </summary>
        [DllImport("ZenmeMex.IPC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean ZenmeMexRefreshData();

        /// <summary>
        /// Delete stats for a game from database
        /// </summary>
        [DllImport("ZenmeMex.IPC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean ZenmeMexDeleteGameData();

        /// <summary>
        /// Open Synapse feedback window
        /// </summary>
        [DllImport("ZenmeMex.IPC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean ZenmeMexOpenSynapseFeedback();
    }
}
