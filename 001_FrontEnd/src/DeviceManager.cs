/*
 * Builds and keeps the list of devices shown to the user by merging two sources: descriptor files
 * found under DeviceStatsFolderPath and devices that DeviceDllManager reports as connected.
 * ScanStatsDevices must run first because it clears the list. ScanConnectedDevices then either
 * flags a matching stats entry as connected or adds a new entry built from device information
 * lookups. After both scans, each entry gets its skin, properties and layout file paths under the
 * resources devices folder, and Load sorts the result by name. ActiveDevices hands out the same
 * list object, so callers see later rescans and clears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.FrontEnd
{
    class DeviceManager
    {
        /// <summary>
        /// Must be set to a non-empty path before any scan, because ScanStatsDevices throws when it
        /// is empty.
        /// </summary>
        public static string DeviceStatsFolderPath = "";
        public static string DeviceInfoFilePath = "";

        XDocument _FileXml;

        /// <summary>
        /// One list instance lasts for the object's lifetime; every method clears or refills it in
        /// place rather than replacing it, which keeps the reference returned by ActiveDevices
        /// current.
        /// </summary>
        List<DeviceDescriptor> _ActiveList = new List<DeviceDescriptor>();

        public DeviceManager()
        {
        }

        ~DeviceManager()
        {
        }

        public List<DeviceDescriptor> ActiveDevices { get { return _ActiveList; } }

        public void Load()
        {
            ScanDevices();
            // OrderBy is stable, so entries with equal names keep their scan order, with stats
            // entries ahead of newly added connected ones. Copying the result back into the
            // existing list keeps outstanding ActiveDevices references valid.
            var templist = _ActiveList.OrderBy(o => o.Name).ToList();
            _ActiveList.Clear();
            _ActiveList.AddRange(templist);
        }

        /// <summary>
        /// Builds a descriptor from a device item, an edition item and a profile. It returns null
        /// when the profile cannot be loaded from the device's home directory, so callers must
        /// check for null; KeyboardLayout is left unset here.
        /// </summary>
        static DeviceDescriptor CreateDeviceDescriptor(DeviceInfo_DeviceItem match, DefaultProfile defProf, DeviceInfo_EditionItem dei)
        {
            var dd = new DeviceDescriptor();
            dd.ID = match.Id;
            dd.EditionID = dei.EditionId;
            dd.Name = dei.MenuName;
            dd.HomeDirectory = match.HomeDirectory;
            dd.SkinsDirectory = "";
            if (defProf.LoadProfile(dd.HomeDirectory))
            {
                dd.DeviceType = defProf.GetDeviceType();
                dd.HasKeymapSupport = defProf.HasKeymapSupport();
            }
            else
            {
                dd = null;// file not found 
            }

            return dd;
        }

        static DeviceDescriptor CreateDeviceDescriptor(DeviceDescriptorFile ddf)
        {
            // PID and EID are stored as strings, so PID 1234 and EID 2 become "1234" and "2", the
            // form FindMatch compares against connected-device values; any nonzero
            // HasKeymapSupport counts as true.
            var dd = new DeviceDescriptor
            {
                ID = ddf.PID.ToString(),
                EditionID = ddf.EID.ToString(),
                Name = ddf.DisplayName,
                HomeDirectory = ddf.HomeDirectory,
                SkinsDirectory = "",
                DeviceType = ddf.DeviceType,
                KeyboardLayout = ddf.Layout.ToString(),
                HasKeymapSupport = ddf.HasKeymapSupport == 0 ? false : true,
            };

            return dd;
        }

        void UpdateDeviceDescriptors()
        {
            foreach (var dd in _ActiveList)
            {
                GenerateImagePaths(dd);
            }
        }

        void GenerateImagePaths(DeviceDescriptor dd)
        {
            var hd = dd.HomeDirectory;

            // All three folders sit under the device's HomeDirectory inside the resources devices
            // folder.
            var myskinfolder = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), hd, FileDefinitions.SKINSFOLDERNAME);
            var xmlfolder = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), hd, FileDefinitions.XMLFOLDERNAME);
            var layoutfolder = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), hd, FileDefinitions.XMLFOLDERNAME, FileDefinitions.LAYOUTSFOLDER);

            // Only keyboard types get a layout XML path; for other device types LayoutXMLPath is
            // not set here.
            if (dd.DeviceType == RzDeviceType.Keyboard || dd.DeviceType == RzDeviceType.CustomKeyboard)
            {
                string filename = dd.ID + "_" + dd.EditionID + "_" + dd.KeyboardLayout + FileDefinitions.LAYOUTXMLSUFFIX;

                dd.LayoutXMLPath.imgPath = Path.Combine(layoutfolder, filename);
            }

            string xmlfullfilename = dd.ID + FileDefinitions.PROPERTIESXMLSUFFIX;// numerical id
            dd.PropertyXMLPath.imgPath = Path.Combine(xmlfolder, xmlfullfilename);

            // Example: ID "1234", EditionID "2" and KeyboardLayout "1" give the skin image
            // 1234_2_1.png. The thumbnail below always uses layout 0, giving 1234_2_0 followed by
            // the selector suffix.
            var pngfullfilename = dd.ID + "_" + dd.EditionID + "_" + dd.KeyboardLayout + ".png";// numerical id
            dd.ImagePath.imgPath = Path.Combine(myskinfolder, pngfullfilename);

            var pngfullfilename_selected = dd.ID + "_" + dd.EditionID + "_" + "0" + FileDefinitions.SELECTORPNGSUFFIX;// numerical id
            dd.ThumbPath.imgPath = Path.Combine(myskinfolder, pngfullfilename_selected);


        }

        string FindProductImage(string folderpath)
        {
            // Returns the first top-level PNG whose full path does not contain "selector" in any
            // letter case, or an empty string when none qualifies.
            string[] files = Directory.GetFiles(folderpath, "*.png", SearchOption.TopDirectoryOnly);
            foreach (var f in files)
            {
                if (f.ToLower().Contains("selector"))
                    continue;
                return f;
            }

            return "";
        }

        string FindProductSelectorImage(string folderpath)
        {
            // Returns the first file matching the *Select*.png pattern, or an empty string when
            // there is none.
            string[] files = Directory.GetFiles(folderpath, "*Select*.png", SearchOption.TopDirectoryOnly);
            foreach (var f in files)
            {

                return f;
            }

            return "";
        }

        public void ScanDevices()
        {
            // Order matters: the stats scan clears and seeds the list, and the connected scan
            // matches against those entries. Path generation comes last so both kinds of entries
            // get paths.
            ScanStatsDevices();
            ScanConnectedDevices();
            UpdateDeviceDescriptors();
        }

        /// <summary>
        /// scans the devicestats folder
        /// </summary>
        public void ScanStatsDevices()
        {
            _ActiveList.Clear();

            if (string.IsNullOrEmpty(DeviceStatsFolderPath))
                throw new Exception("Hindi mo ni-set ung user homefolder");

            // A missing folder is not an error; the list is left empty for the connected scan to
            // fill.
            if (!Directory.Exists(DeviceStatsFolderPath))
                return;

            // Subfolders are searched too, so each descriptor file at any depth becomes one entry;
            // files that fail to load or carry PID 0 are skipped.
            string[] files = Directory.GetFiles(DeviceStatsFolderPath, FileDefinitions.DEVICEDESCRIPTORXML, SearchOption.AllDirectories);

            foreach (var f in files)
            {
                var ddf = DeviceDescriptorFile.Load(f);

                if (ddf == null || ddf.PID == 0)
                    continue;

                var dd = CreateDeviceDescriptor(ddf);
                _ActiveList.Add(dd);
            }
        }

        /// <summary>
        /// scannes the currently connected devices
        /// </summary>
        void ScanConnectedDevices()
        {

            try
            {
                DeviceDllManager ddllman = new DeviceDllManager();

                if (ddllman.deviceList != null)
                {
                    foreach (var dslot in ddllman.deviceList)
                    {
                        var pid = dslot.PID.ToString();
                        var eid = dslot.EditionID.ToString();
                        var kbdlayout = dslot.KeyboardLayout.ToString();
                        ZallaRio.WriteLine(DateTime.Now, "ScanConnectedDevices: Device PID: " + pid + " Edition: " + eid + " Layout: " + kbdlayout);
                        // Matching is case-insensitive on PID, edition and layout. Devices added
                        // earlier in this loop are also in the list, so a second slot with the
                        // same three values is merged into the first entry rather than added
                        // again.
                        var match = FindMatch(pid, eid, kbdlayout);

                        // If a match is not found by PID, try to look with the same DirectoryName
                        if (match == null)
                        {
                            // The fallback compares the slot's DeviceName with stored
                            // HomeDirectory values and still requires the same edition and layout.
                            match = FindMatchByHomeDirectory(dslot.DeviceName, eid, kbdlayout);
                        }

                        if (match == null)
                        {
                            ZallaRio.WriteLine(DateTime.Now, "ScanConnectedDevices: Found Match PID: " + pid + " Edition: " + eid);
                            var pid_eid = new DevicePIDEdition(dslot.PID, dslot.EditionID);
                            // No stored entry matched, so a new one is built from device
                            // information, looked up first by PID and edition and then by PID
                            // alone; if both lookups fail, the slot is only logged.
                            var dei = DeviceInformationParser.GetDeviceInfobyPIDEdition(pid_eid);

                            // In a rare case wherein the EID didn't match with any EIDs in the device information list, search only using PID.
                            if (dei == null)
                            {
                                ZallaRio.WriteLine("ScanConnectedDevices failed. Attempting from GetDeviceInfobyPID");
                                dei = DeviceInformationParser.GetDeviceInfobyPID(dslot.PID);
                            }

                            if (dei == null)
                            {
                                ZallaRio.WriteLine(DateTime.Now, "ScanConnectedDevices: Device not added to list. GetDeviceInfobyPIDEdition failed PID: " + dslot.PID + " Edition: " + dslot.EditionID);
                            }
                            else
                            {
                                var dd = new DeviceDescriptor();
                                dd.ID = dei.PID.ToString();

                                // Many products don't have unique PIDs.
                                // With a previous limitation, the first entry Sku is used and wrong Skus were being assigned.
                                if (DeviceInformationParser.hasSKU(dei.PID))
                                {
                                    dd.EditionID  = eid; 
                                }
                                else
                                {
                                    dd.EditionID = dei.EditionID.ToString();
                                }
                                dd.Name = dei.DisplayName;
                                // The information's Name becomes HomeDirectory, which later
                                // decides the resource folders used in GenerateImagePaths.
                                dd.HomeDirectory = dei.Name;
                                dd.SkinsDirectory = "";
                                dd.DeviceType = dslot.DeviceType;
                                dd.HasKeymapSupport = dslot.HasKeymapSupport;// means has profiles to save/load
                                dd.KeyboardLayout = dslot.KeyboardLayout.ToString();
                                dd.IsConnected = true;
                                _ActiveList.Add(dd);
                                ZallaRio.WriteLine(DateTime.Now, "ScanConnectedDevices: Device added PID: " + dd.ID + " Edition: " + dd.EditionID);
                            }
                        }
                        else
                        {
                            // Existing entries keep their stored data and are only flagged as
                            // connected.
                            match.IsConnected = true;
                        }
                        if (ddllman == null)
                            ZallaRio.WriteLine(DateTime.Now, "ScanConnectedDevices: devmanager is null");
                        if (ddllman.deviceList == null)
                            ZallaRio.WriteLine(DateTime.Now, "ScanConnectedDevices: devmanager deviceList is null");
                    }
                }
            }
            catch
            {
                // Any exception ends the scan here and is only logged. Entries added or flagged
                // before it stay in the list, and ScanDevices still goes on to generate paths.
                ZallaRio.WriteLine("ScanConnectedDevices() Error");
            }
        }
        
        /// <summary>
        /// Returns the first entry in list order that matches all three values, or null.
        /// </summary>
        DeviceDescriptor FindMatch(string pid, string eid, string layout)
        {
            foreach (var dd in _ActiveList)
            {
                if ((string.Compare(dd.ID, pid, true) == 0)
                  && (string.Compare(dd.EditionID, eid, true) == 0)
                  && (string.Compare(dd.KeyboardLayout, layout, true) == 0))
                    return dd;
            }

            return null;
        }
        DeviceDescriptor FindMatchByHomeDirectory(string homedir, string eid, string layout)
        {
            foreach (var dd in _ActiveList)
            {
                if ((string.Compare(dd.HomeDirectory, homedir, true) == 0)
                    && (string.Compare(dd.EditionID, eid, true) == 0)
                    && (string.Compare(dd.KeyboardLayout, layout, true) == 0))
                    return dd;
            }

            return null;
        }

        public void Clear()
        {
            _ActiveList.Clear();
        }

        public void OverrideDisplayName()
        {
            foreach (var dd in _ActiveList)
            {
                int pid, eid;
                // Entries whose ID or EditionID is not numeric keep their current name.
                if (Int32.TryParse(dd.ID, out pid) && Int32.TryParse(dd.EditionID, out eid))
                {

                    var device = DeviceInfoSupplementary.GetDeviceInfobyPIDEditionID(pid, eid);
                    if (device != null && !string.IsNullOrEmpty(device.DisplayName))
                    {
                        // Only a non-empty supplementary name replaces Name. The list is not
                        // re-sorted afterwards, so the order set by Load still follows the earlier
                        // names.
                        dd.Name = device.DisplayName;
                    }
                }
            }
        }

        /// <summary>
        /// Serializes any object that XmlSerializer can handle straight into a new XDocument.
        /// </summary>
        public static XDocument Serialize<T>(T source)
        {
            XDocument document = new XDocument();
            XmlSerializer xser = new XmlSerializer(typeof(T));
            XmlWriter xw = document.CreateWriter();
            xser.Serialize(xw, source);
            // Closing the writer completes the write, so the serialized content is in the document
            // before it is returned.
            xw.Close();
            return document;
        }

        void GenerateDeviceInfoSupplementaryToFile()
        {
        }
    }

}
