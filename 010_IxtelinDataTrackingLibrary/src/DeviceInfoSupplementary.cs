/*
 * Keeps one process-wide list of PluginDevice records read from XML files. The local supplementary
 * file is read first, then the file of the same name in each immediate subfolder of the
 * supplementary folder, appended in directory enumeration order. The private constructor runs
 * those loads when the static instance field is initialized. ForceLoad clears both lists and
 * repeats the loads, using a caller-given path as the first file. Lookups compare PID and edition
 * Id as strings against the decimal text of the integers and return the first match, so among
 * duplicates the record loaded earlier wins.
 */
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Ixtelin.DataTracking.Common;
using System.Linq;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking
{
    public sealed class DeviceInfoSupplementary
    {
        /// <summary>
        /// Holds every record from every file loaded, including records with no SKU.
        /// </summary>
        private List<PluginDevice> _Devices = new List<PluginDevice>();
        /// <summary>
        /// Holds the subset of _Devices whose SKU is non-empty. It is replaced by a new list after
        /// each successful Load.
        /// </summary>
        private List<PluginDevice> _DevicesWithSKU = new List<PluginDevice>();

        private static readonly DeviceInfoSupplementary instance = new DeviceInfoSupplementary();

        private DeviceInfoSupplementary()
        {
            // load the original deviceinfosupplementary
            string datafile = ResourcesManager.GetLocalDeviceInfoSupplementaryFile();
            Load(datafile);

            // load optional supplementary list from the supplementary folder
            string supdevicefolder = ResourcesManager.GetSupplementaryFolder();
            if (Directory.Exists(supdevicefolder))
            {
                string[] dirs = Directory.GetDirectories(supdevicefolder);
                foreach(string d in dirs)
                {
                    string s1 = Path.Combine(d, Common.Utils.FileDefinitions.DEVICEINFOSUPPLEMENTARYXML);
                    Load(s1);
                }
            }
            

        }

        /// <summary>
        /// Returns the live shared list, so anything a caller adds or removes changes what the
        /// lookups see. ForceLoad clears this list in place.
        /// </summary>
        public static List<PluginDevice> Devices
        {
            get { return instance._Devices; }
        }

        /// <summary>
        /// Because Load replaces this list, a reference obtained before a later Load or ForceLoad
        /// no longer reflects the current data.
        /// </summary>
        public static List<PluginDevice> DevicesWithSKU
        {
            get { return instance._DevicesWithSKU; }
        }

        /// <summary>
        /// Clearing in place keeps references held from Devices valid. sPath takes the place of the
        /// local file, and the supplementary subfolders are read exactly as in the constructor.
        /// </summary>
        public static void ForceLoad(string sPath)
        {
            instance._Devices.Clear();
            instance._DevicesWithSKU.Clear();
            instance.Load(sPath);

            // load optional supplementary list from the supplementary folder
            string supdevicefolder = ResourcesManager.GetSupplementaryFolder();
            if (Directory.Exists(supdevicefolder))
            {
                string[] dirs = Directory.GetDirectories(supdevicefolder);
                foreach (string d in dirs)
                {
                    string s1 = Path.Combine(d, Common.Utils.FileDefinitions.DEVICEINFOSUPPLEMENTARYXML);
                    instance.Load(s1);
                }
            }

        }

        /// <summary>
        /// A missing file is logged and skipped. A parse failure is logged and adds nothing,
        /// because AddRange runs only after the query has built its complete list. Descendants
        /// matches PluginDevice elements at any depth, and any child element that is absent becomes
        /// "". FolderName is read by element name even though XmlSerializer ignores that field.
        /// </summary>
        private void Load(string path)
        {
            if (!File.Exists(path))
            {
                ZallaRio.WriteLine("DeviceInfoSupplementary file not found [" + path + "]");
                return;
            }

            try
            {
                XDocument xmlDocument = XDocument.Load(path);

                List<PluginDevice> devices = new List<PluginDevice>();
                devices = (from item in xmlDocument.Descendants("PluginDevice")
                                   select new PluginDevice()
                                   {
                                       Name = (item.Element("Name") != null) ? item.Element("Name").Value : "",
                                       PID = (item.Element("PID") != null) ? item.Element("PID").Value : "",
                                       Id = (item.Element("Id") != null) ? item.Element("Id").Value : "",
                                       Details = (item.Element("Details") != null) ? item.Element("Details").Value : "",
                                       FolderName = (item.Element("FolderName") != null) ? item.Element("FolderName").Value : "",
                                       ImageFileName = (item.Element("ImageFileName") != null) ? item.Element("ImageFileName").Value : "",
                                       ThumbFileName = (item.Element("ThumbFileName") != null) ? item.Element("ThumbFileName").Value : "",
                                       HomeDirectory = (item.Element("HomeDirectory") != null) ? item.Element("HomeDirectory").Value : "",
                                       SKU = (item.Element("SKU") != null) ? item.Element("SKU").Value : "",
                                       DisplayName = (item.Element("DisplayName") != null) ? item.Element("DisplayName").Value : ""

                                   }).ToList();

                _Devices.AddRange(devices);

                // The filter runs over all of _Devices, not only the new records, so the SKU list
                // always matches the combined list.
                _DevicesWithSKU = _Devices.Where(b1 => !string.IsNullOrEmpty(b1.SKU) ).ToList();

            }
            catch
            {
                ZallaRio.WriteLine("DeviceInfoSupplementary load failed [" + path + "]");
            }

        }

        /// <summary>
        /// Example: pid 67 matches a PID of "67" but not "067", because the comparison is textual.
        /// </summary>
        public static bool hasSKU(int pid)
        {
            foreach (PluginDevice dev in instance._DevicesWithSKU)
            {
                if (dev.PID == pid.ToString())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The SKU must match exactly, including case, and only records that have a SKU are
        /// searched. Returns null when nothing matches.
        /// </summary>
        public static Ixtelin.DataTracking.PluginDevice GetDeviceInfobyPIDSKU(int pid, string sku)
        {
            // search DevicesWithSKU
            foreach (PluginDevice dev in instance._DevicesWithSKU)
            {
                if (dev.PID == pid.ToString() && dev.SKU == sku)
                {
                    return dev;
                }
            }

            return null;

        }

        /// <summary>
        /// Searches all records, including those without a SKU, and compares Id as text. Returns
        /// null when nothing matches.
        /// </summary>
        public static Ixtelin.DataTracking.PluginDevice GetDeviceInfobyPIDEditionID(int pid, int editionID)
        {
            foreach (PluginDevice dev in instance._Devices)
            {
                if (dev.PID == pid.ToString() && dev.Id == editionID.ToString())
                {
                    return dev;
                }
            }
            return null;
        }
    }
}
