/*
 * Owns one DeviceManager, created with the instance and exposed through Devices; Initialize
 * forwards to its Initialize.
 */
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.DeviceEvents;

namespace Ixtelin.DataTracking
{
    public class SynapseDataManager
    {
        private DeviceManager _Devices = new DeviceManager();

        public SynapseDataManager()
        {
        }

        ~SynapseDataManager()
        {
        }
        
        public void Initialize(string applicationpath)
        {
            _Devices.Initialize();
        }
        
        /// <summary>
        /// Refresh does nothing.
        /// </summary>
        public void Refresh()
        {
        }

        public DeviceManager Devices
        {
            get { return _Devices; }
        }
    }
}
