using System.Collections.Generic;
using System.Linq;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.Common.Utils;

using Ixtelin.DataTracking.DeviceEvents;
using rzdevicedllLib;

namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Device Runtime Manager.
    /// Responsible for adding device, removing device and receiving an update of the stats
    /// </summary>
    public class DeviceManager
    {
        /// <summary>
        /// Set only by Initialize, which must run before any other member is used.
        /// </summary>
        DeviceDllManager _devdllMgr;

        public DeviceManager()
        {
        }

        ~DeviceManager()
        {
        }

        /// <summary>
        /// Bootstrap code goes here...
        /// </summary>
        internal void Initialize()
        {
            _devdllMgr = new DeviceDllManager();
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// If a game of this name has already started, the statistics are reset to zero
        /// so that stats collection may restart from token arrival processing
        /// </summary>
        /// <param name="GameName"></param>
        public void GameStart(string GameName,string guid=null)
        {
            //update the device manager with the new app
            _devdllMgr.ResetStatsForAllAttachedDevices(GameName,null);
        }

        /// <summary>
        /// Get the list of stat in XML format
        /// </summary>
        /// <param name="GameName"></param>
        /// <returns>This method outputs a list or string containing the stats</returns>
        public List<string> GameStop(string GameName, string guid)
        {
            // One relative XML path per device, for the stats gathered since the last reset.
            return _devdllMgr.GetStatsForAllAttachedDevices(GameName, guid);
        }

        public void AddDevice()
        {
            _devdllMgr.addDevice();
       }
        public void RemoveDevice()
        {
            _devdllMgr.removeDevice();
        }
        public List<DeviceDllDevice> getDeviceList()
        {
            // The live list, not a copy; AddDevice and RemoveDevice change what callers hold.
            return _devdllMgr.deviceList;
        }
        public bool isIxtelinMouseConnected()
        {
            return _devdllMgr.isIxtelinMouseConnected();
        }
    }
}
