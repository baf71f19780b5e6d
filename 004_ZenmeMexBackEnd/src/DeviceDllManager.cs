/*
 * Keeps a list of initialized devices from the device library and answers queries and stats
 * requests over it. The constructor fills deviceList by walking enumerator indexes from 0 upward
 * until a call throws. addDevice and removeDevice repeat the same walk later to bring the list in
 * line with what is attached now. Devices are matched by PID, EditionID and KeyboardLayout
 * together, not by object identity. addDevice also hooks new mice for click events through
 * DeviceInputEvents, and the stats methods turn each device's counters into one XML string per
 * device.
 */
using System;
using System.Collections.Generic;
using rzdevicedllLib;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Stats;
using System.Threading;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking
{
    public class DeviceDllManager
    {
        /// <summary>
        /// Holds only devices whose InitDevice returned true, and stays empty if the enumerator
        /// cannot be created. The shown code reads and changes it without any locking.
        /// </summary>
        public List<DeviceDllDevice> deviceList;
        public DeviceDllManager()
        {
            deviceList = new List<DeviceDllDevice>();

            DeviceEnumerator enumerator;

            // Creating the enumerator can throw; the manager then stays usable with an empty list
            // instead of failing construction.
            try
            {
                enumerator = new DeviceEnumerator();
            }
            catch (Exception)
            {
                ZallaRio.WriteLine("DeviceEnumerator failed");
                return;
            }
            int th = System.Threading.Thread.CurrentThread.ManagedThreadId;
            ZallaRio.WriteLine("DeviceDllManager ThreadID:"+th);

            // There is no device count to loop to, so indexes are walked from 0 and the catch
            // below is the loop's only exit.
            uint dev = 0;
            Device _IDevice;

            while (true)
            {
                try
                {
                    // Each index gets a fresh wrapper that receives the enumerated device before
                    // InitDevice fills in PID, edition and type, which are logged even when
                    // InitDevice fails.
                    DeviceDllDevice device = new DeviceDllDevice();
                    enumerator.EnumDevices(dev, out _IDevice);
                    device._IDeviceDevice = _IDevice;

                    if (device.InitDevice())
                    {
                        ZallaRio.WriteLine("Added to deviceList PID:" + device.PID + " Edition:" + device.EditionID);
                        deviceList.Add(device);
                    }
                    else
                    {
                        ZallaRio.WriteLine("InitDevice failed. Not added to deviceList PID:" + device.PID + " Edition:" + device.EditionID);
                    }
                }
                catch (Exception)
                {
                    // Any exception in the try block ends the enumeration, including one from
                    // InitDevice, so devices at later indexes are not visited.
                    ZallaRio.WriteLine("EnumDevices done");
                    break; //EnumDevices AV when done
                }

                dev++;
            }
        }
        /// <summary>
        /// The finalizer only empties the list; it does nothing with the device objects themselves.
        /// </summary>
        ~DeviceDllManager()
        {
            deviceList.Clear();
        }
        /// <summary>
        /// Add a New Device. This can trigger when device was attached
        /// </summary>
        public void addDevice()
        {
            ZallaRio.WriteLine("============Start of Add Device================");
            DeviceEnumerator enumerator;

            try
            {
                enumerator = new DeviceEnumerator();
            }
            catch (Exception)
            {
                ZallaRio.WriteLine("DeviceEnumerator failed");
                return;
            }

            uint dev = 0;
            Device _IDeviceDevice;

            while (true)
            {
                try
                {
                    DeviceDllDevice device = new DeviceDllDevice();
                    enumerator.EnumDevices(dev, out _IDeviceDevice);
                    device._IDeviceDevice = _IDeviceDevice;

                    if (device.InitDevice())
                    {
                        //Check this device does not already exist in deviceList
                        bool foundExisting = false;
                        // A device found again keeps its existing wrapper but takes the newly
                        // enumerated device object. For example, a reattached keyboard with the
                        // same PID, edition and layout reuses its old entry instead of being added
                        // twice.
                        foreach (DeviceDllDevice existingDevice in deviceList)
                        {
                            if ( (device.PID == existingDevice.PID) &&
                                 (device.EditionID == existingDevice.EditionID) &&
                                 (device.KeyboardLayout == existingDevice.KeyboardLayout) )
                            {
                                foundExisting = true;
                                existingDevice._IDeviceDevice = device._IDeviceDevice;
                                break;
                            }
                        }
                        if (!foundExisting)
                        {
                            bool rc = true;
                            // A new mouse must be hooked for click events first, and if
                            // addMonitoredMouse returns false it is left out of deviceList. Other
                            // device types skip this step and are added with rc still true.
                            if(device.DeviceType == RzDeviceType.Mouse)
                            {
                                rc = DeviceInputEvents.addMonitoredMouse(device);
                            }
                            if (rc)
                            {
                                deviceList.Add(device);
                                ZallaRio.WriteLine("Added to deviceList [PID: " + device.PID + "] [Edition: " + device.EditionID + "]");
                            }
                            else
                            {
                                ZallaRio.WriteLine("addMonitoredMouse failed. Not added to deviceList [PID: " + device.PID + "] [Edition: " + device.EditionID + "]");
                            }
                        }
                        else
                        {
                            ZallaRio.WriteLine("Already in deviceList [PID: " + device.PID + "] [Edition: " + device.EditionID + "]");
                        }
                    }
                    else
                    {
                        ZallaRio.WriteLine("InitDevice failed. Not added to deviceList [PID: " + device.PID + "] [Edition: " + device.EditionID + "]");
                    }
                }
                catch (Exception)
                {
                    ZallaRio.WriteLine("EnumDevices done");
                    break; //EnumDevices AV when done
                }

                dev++;
            }
            ZallaRio.WriteLine("============End of Add Device================");
        }
        public void removeDevice()
        {
            // Builds a fresh snapshot of attached devices with the same enumeration walk, then
            // drops every listed device that has no match in it. Nothing is added to deviceList
            // here, even when the snapshot holds devices that are not in the list.
            ZallaRio.WriteLine("============Start of Remove Device================");
            DeviceEnumerator enumerator;

            try
            {
                enumerator = new DeviceEnumerator();
            }
            catch (Exception)
            {
                ZallaRio.WriteLine("DeviceEnumerator failed");
                return;
            }

            uint dev = 0;
            Device _IDeviceDevice;
            List<DeviceDllDevice> attachedDeviceList = new List<DeviceDllDevice>();

            while (true)
            {
                try
                {
                    DeviceDllDevice device = new DeviceDllDevice();
                    enumerator.EnumDevices(dev, out _IDeviceDevice);
                    device._IDeviceDevice = _IDeviceDevice;

                    if (device.InitDevice())
                    {
                        ZallaRio.WriteLine("Added to deviceList [PID: " + device.PID + "] [Edition: " + device.EditionID + "]");
                        attachedDeviceList.Add(device);
                    }
                    else
                    {
                        ZallaRio.WriteLine("InitDevice failed. Not added to deviceList [PID: " + device.PID + "] [Edition: " + device.EditionID + "]");
                    }
                }
                catch (Exception)
                {
                    ZallaRio.WriteLine("EnumDevices done");
                    break; //EnumDevices AV when done
                }

                dev++;
            }

            //Compare to find removed device...
            DeviceDllDevice foundDevice;
            List<DeviceDllDevice> removeList;

            foundDevice = null;
            removeList = new List<DeviceDllDevice>();
            foreach (DeviceDllDevice existingDevice in deviceList)
            {
                foundDevice = null;
                foreach (DeviceDllDevice attachedDevice in attachedDeviceList)
                {
                    if( (existingDevice.PID == attachedDevice.PID) &&
                        (existingDevice.EditionID == attachedDevice.EditionID) &&
                        (existingDevice.KeyboardLayout == attachedDevice.KeyboardLayout) )
                    {
                        foundDevice = attachedDevice;
                        break;
                    }
                }
                if (foundDevice == null)
                {
                    removeList.Add(existingDevice);
                }
                else
                {
                    // Each matched snapshot entry is consumed so it can vouch for only one listed
                    // device. With two listed entries of PID 5, edition 1 and the same layout but
                    // only one such device attached, the first is kept and the second goes to
                    // removeList.
                    attachedDeviceList.Remove(foundDevice);
                }
            }

            // Removal waits until after the scan because a List cannot be changed while a foreach
            // over it is running.
            foreach (DeviceDllDevice device in removeList)
            {
                deviceList.Remove(device);
            }

            ZallaRio.WriteLine("============End of Remove Device================");
        }

        /// <summary>
        /// Gives the same answer as IsThisDeviceTypeAvailable with RzDeviceType.Mouse.
        /// </summary>
        public bool isIxtelinMouseConnected()
        {
            bool connected = false;
            foreach (DeviceDllDevice dev in deviceList)
            {
                if (dev.DeviceType == RzDeviceType.Mouse)
                {
                    connected = true;
                    break;
                }
            }
            return connected;
        }

        public void ResetStatsForAllAttachedDevices(string GameName, string guid = null)
        {
            int th = System.Threading.Thread.CurrentThread.ManagedThreadId;
            ZallaRio.WriteLine("ResetStatsForAllAttachedDevices ThreadID:" + th);
            // Calls ResetStats on every listed device in list order.
            foreach (DeviceDllDevice device in deviceList)
            {
                device.ResetStats();
            }
        }

        public List<string> GetStatsForAllAttachedDevices(string GameName, string guid )
        {
            int th = System.Threading.Thread.CurrentThread.ManagedThreadId;
            ZallaRio.WriteLine("GetStatsForAllAttachedDevices ThreadID:" + th);
            List<string> xmllist = new List<string>();
            // Yields one XML string per device whose GetStats returns true, so the result can be
            // shorter than deviceList, or empty.
            foreach (DeviceDllDevice device in deviceList)
            {
                try
                {
                    // GetStats fills a new StatsData for each device. It is then tagged with the
                    // caller's game name and guid plus the device's identity fields and
                    // serialized.
                    StatsData stats = new StatsData();
                    if (device.GetStats(stats))
                    {
                        stats.AppName = GameName;
                        stats.GUID = guid;
                        stats.DeviceName = device.DeviceName;
                        stats.DisplayName = device.DisplayName;
                        stats.PID = device.PID;
                        stats.EditionID = device.EditionID;
                        stats.KeyboardLayout = device.KeyboardLayout;

                        XMLStatsWriter writer = new XMLStatsWriter();
                        xmllist.Add(writer.CreateXMLDoc(stats));
                    }
                }
                catch (Exception)
                {
                    // A device that throws is logged and skipped, and the remaining devices are
                    // still processed.
                    ZallaRio.WriteLine("GetStatsForAllAttachedDevices failed");
                    continue;
                }

            }
            return xmllist;
        }
        public bool IsThisDeviceTypeAvailable(RzDeviceType devtype)
        {
            // Returns at the first device of the given type; an empty list gives false.
            foreach (DeviceDllDevice device in deviceList)
            {
                if (device.DeviceType == devtype)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
