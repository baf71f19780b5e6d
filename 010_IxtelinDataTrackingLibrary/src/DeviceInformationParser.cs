/*
 * Builds in-memory lookup tables of supported devices from the device info XML file returned by
 * ResourcesManager. The file is read once, when the static singleton is constructed, and static
 * methods then query the tables. Each PluginDevice element yields a base entry keyed by its PID
 * with edition 0, and each nested Edition adds an entry for that edition id. For PIDs that
 * DeviceInfoSupplementary lists with SKUs, SKU entries go into a SKU table and into the edition
 * table. ForceLoad rebuilds everything from another path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking
{
    public sealed class DeviceInformationParser
    {
        /// <summary>
        /// Created during type initialization, so the XML file is read the first time any static
        /// member is used.
        /// </summary>
        private static readonly DeviceInformationParser instance = new DeviceInformationParser();
        private XDocument _xDoc;
        /// <summary>
        /// Keyed by PID plus edition id; edition 0 is the plain device.
        /// </summary>
        private Dictionary<DevicePIDEdition, DeviceInformation> _SupportedDevices;
        /// <summary>
        /// One entry per PID, holding the base device without edition data.
        /// </summary>
        private Dictionary<int, DeviceInformation> _SupportedDevicesByPID;
        private Dictionary<DevicePIDSKU, DeviceInformation> _SupportedDevicesBySKU;

        public static Dictionary<DevicePIDEdition, DeviceInformation> SupportedDevices
        {
            get
            {
                return DeviceInformationParser.instance._SupportedDevices;
            }
        }

        private DeviceInformationParser()
        {
            string sPath = ResourcesManager.GetAvailableDeviceInfoFile();

            Load(sPath);
        }

        private void Load(string sPath)
        {
            // Equality for these keys comes from their nested EqualityComparer classes.
            _SupportedDevices = new Dictionary<DevicePIDEdition, DeviceInformation>(new DevicePIDEdition.EqualityComparer());
            _SupportedDevicesByPID = new Dictionary<int, DeviceInformation>();
            _SupportedDevicesBySKU = new Dictionary<DevicePIDSKU, DeviceInformation>(new DevicePIDSKU.EqualityComparer());
            try
            {
                // Any exception stops the whole load, leaving only the devices added before it.
                // Causes include a missing file, a missing child element (its Value throws), or a
                // non-numeric PID or VID.
                _xDoc = XDocument.Load(sPath);
                
                foreach (var devices in _xDoc.Descendants("PluginDevice"))
                {
                    var deviceInfo = new DeviceInformation();
                    // Name is taken from the HomeDirectory element, while DisplayName comes from
                    // the Name element.
                    deviceInfo.Name = devices.Element("HomeDirectory").Value;
                    deviceInfo.PID = Convert.ToInt32(devices.Element("PID").Value);
                    deviceInfo.VID = Convert.ToInt32(devices.Element("VID").Value);
                    deviceInfo.DisplayName = devices.Element("Name").Value;
                    deviceInfo.EditionID = 0; // default value : no edition
                    DevicePIDEdition pidEdition = new DevicePIDEdition(deviceInfo.PID, deviceInfo.EditionID);
                    // For a repeated PID and edition pair, the first device in the file wins.
                    if (!this._SupportedDevices.ContainsKey(pidEdition))
                    {
                        this._SupportedDevices.Add(pidEdition, deviceInfo);
                    }
                    if (!this._SupportedDevicesByPID.ContainsKey(deviceInfo.PID))
                    {
                        this._SupportedDevicesByPID.Add(deviceInfo.PID, deviceInfo);
                    }
                    foreach (var editions in devices.Descendants("Edition"))
                    {
                        // Starts from the base entry through the DeviceInformation(deviceInfo)
                        // constructor, then takes the edition id from the Id element.
                        var info = new DeviceInformation(deviceInfo);
                        info.EditionID = Convert.ToInt32(editions.Element("Id").Value);
                        DevicePIDEdition pidEditionID = new DevicePIDEdition(pidEdition);
                        pidEditionID.EditionID = info.EditionID;
                        if (!this._SupportedDevices.ContainsKey(pidEditionID))
                        {
                            this._SupportedDevices.Add(pidEditionID, info);
                        }
                        // Assigned after the Add, which still works because the stored object is
                        // this same instance. If the key already existed, info was not stored and
                        // the MenuName is discarded.
                        info.DisplayName = editions.Element("MenuName").Value;
                    }
                    if (DeviceInfoSupplementary.hasSKU(deviceInfo.PID))
                    {
                        foreach(var pluginDevice in DeviceInfoSupplementary.DevicesWithSKU)
                        {
                            if (pluginDevice.PID == deviceInfo.PID.ToString())
                            {
                                DevicePIDSKU pidSKU = new DevicePIDSKU(deviceInfo.PID, pluginDevice.SKU);
                                var info = new DeviceInformation(deviceInfo);
                                info.DisplayName = pluginDevice.Name;
                                // Uses the key's EditionID unless the supplementary Id parses as
                                // an integer. For example, Id "3" gives EditionID 3.
                                info.EditionID = pidSKU.EditionID;
                                int id = 0;
                                if (Int32.TryParse(pluginDevice.Id, out id))
                                {
                                    info.EditionID = id;
                                }
                                // A repeated PID and SKU pair is overwritten, so the last matching
                                // supplementary entry wins.
                                if (!this._SupportedDevicesBySKU.ContainsKey(pidSKU))
                                {
                                    ZallaRio.WriteLine(DateTime.Now,"Supported SKU added PID: " + info.PID + " Edition: " + info.EditionID + " Display Name: " + info.DisplayName + " SKU : " + pluginDevice.SKU);
                                    this._SupportedDevicesBySKU.Add(pidSKU, info);
                                }
                                else
                                {
                                    this._SupportedDevicesBySKU[pidSKU] = info;
                                }
                                DevicePIDEdition pidEditionID = new DevicePIDEdition(pidEdition);
                                pidEditionID.EditionID = info.EditionID;
                                // SKU entries replace existing edition entries with the same id,
                                // unlike the Edition loop above, which keeps the first.
                                if (!this._SupportedDevices.ContainsKey(pidEditionID))
                                {
                                    this._SupportedDevices.Add(pidEditionID, info);
                                }
                                else
                                {
                                    this._SupportedDevices[pidEditionID] = info;
                                }
                            }
                        }
                    }                
                }
            }
            catch (Exception)
            {
                ZallaRio.WriteLine("DeviceInformationParser Load failed");
            }

            return;
        }

        /// <summary>
        /// Load assigns new dictionaries, so these Clear calls empty the old instances. Any caller
        /// still holding the previous SupportedDevices reference sees an empty table.
        /// </summary>
        public static void ForceLoad(string sPath)
        {
            DeviceInformationParser.instance._SupportedDevices.Clear();
            DeviceInformationParser.instance._SupportedDevicesByPID.Clear();
            DeviceInformationParser.instance._SupportedDevicesBySKU.Clear();
            DeviceInformationParser.instance.Load(sPath);
        }

        /// <summary>
        /// Returns null when the PID and edition pair is not known.
        /// </summary>
        public static DeviceInformation GetDeviceInfobyPIDEdition(DevicePIDEdition pidEdition)
        {
            if (DeviceInformationParser.instance._SupportedDevices.ContainsKey(pidEdition))
            {
                return DeviceInformationParser.instance._SupportedDevices[pidEdition];
            }
            return null;
        }

        public static DeviceInformation GetDeviceInfobyPID(int pid)
        {
            if (DeviceInformationParser.instance._SupportedDevicesByPID.ContainsKey(pid))
            {
                return DeviceInformationParser.instance._SupportedDevicesByPID[pid];
            }
            return null;
        }

        /// <summary>
        /// Tries an exact key match first. Otherwise it looks at entries with the same PID whose
        /// stored SKU appears inside the upper-cased query SKU, and keeps the longest one. For
        /// example, for query "abc1" with stored SKUs "AB" and "ABC", both are contained in "ABC1"
        /// and "ABC" is chosen. The comparison is case-sensitive, so a stored SKU containing
        /// lower-case letters cannot match this way.
        /// </summary>
        public static DeviceInformation GetDeviceInfobyPIDSKU(DevicePIDSKU pidSKU)
        {
            if (DeviceInformationParser.instance._SupportedDevicesBySKU.ContainsKey(pidSKU))
            {
                return DeviceInformationParser.instance._SupportedDevicesBySKU[pidSKU];
            }
            DeviceInformation deviceInfo = new DeviceInformation();
            string sKUToCompare = "";
            foreach(KeyValuePair<DevicePIDSKU,DeviceInformation> sku in DeviceInformationParser.instance._SupportedDevicesBySKU)
            {
                string comPareString = pidSKU.SKU.ToUpper();
                // The strict length test means an empty stored SKU is never chosen, and among
                // equal-length matches the first found is kept.
                if (sku.Key.PID == pidSKU.PID && comPareString.Contains(sku.Key.SKU) && sku.Key.SKU.Length > sKUToCompare.Length)
                {
                    sKUToCompare = sku.Key.SKU;
                    deviceInfo = sku.Value;
                }
            }
            // An empty best match means nothing qualified, so the placeholder DeviceInformation is
            // discarded and null is returned.
            if (!String.IsNullOrEmpty(sKUToCompare))
            {
                return deviceInfo;
            }
            
            return null;
        }

        /// <summary>
        /// Linear scan of the SKU table; true when any SKU entry carries this PID.
        /// </summary>
        public static bool hasSKU(int pid)
        {
            foreach(KeyValuePair<DevicePIDSKU,DeviceInformation> sku in DeviceInformationParser.instance._SupportedDevicesBySKU)
            {
                if (sku.Key.PID == pid)
                {
                    return true;
                }
            }
            return false;
        }
    }

}
