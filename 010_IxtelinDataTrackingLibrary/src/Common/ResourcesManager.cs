using Ixtelin.DataTracking.Common.Utils;
using System;
using System.Linq;
using System.IO;
using Ixtelin.Emily.Common;
using System.Xml;

namespace Ixtelin.DataTracking.Common
{
    /// <summary>
    /// This class helps prevent string literals from flooding the DataTracking Library
    /// </summary>
    public static class ResourcesManager
    {
        /// <summary>
        /// Same location as executing assembly, this is the root folder for all resources in DataTracking library
        /// </summary>
        static string _ResourcesFolder = "";
        /// <summary>
        /// Device resources are present here
        /// </summary>
        static string _ResourcesDevicesFolder = "";
        /// <summary>
        /// Path to Synapse Devices folder for all Devices compatible with Synapse Profiles
        /// </summary>
        static string _SynapseDevicesFolder = "";
        /// <summary>
        /// All devices information file path
        /// Actually Available devices
        /// </summary>
        static string _AvailableDevicesInfoFile = "";
        /// <summary>
        /// Local Xml file which lists out all connected devices,  additionally drivers should write there events here
        /// </summary>
        static string _LocalDevicesInfoFile = "";
        /// <summary>
        /// Descriptor XML fiule to access device speicifc driver written extra information: Like name of the supplementary file
        /// </summary>
        static string _DeviceInfoSupplementaryFile = "";
        /// <summary>
        /// Supplementary folder path
        /// </summary>
        static string _SupplementaryFolder = "";
        /// <summary>
        /// Static Constructor
        /// </summary>
        static ResourcesManager()
        {
            // Initialize
            _ResourcesFolder = "";
            // All paths are built once, on first use of the class, and never change afterwards. A
            // DeviceInfo.xml created later in the Synapse folder is not picked up within the same
            // AppDomain.
            _ResourcesDevicesFolder = "";
            _SynapseDevicesFolder = "";
            _AvailableDevicesInfoFile = "";
            _LocalDevicesInfoFile = "";
            _DeviceInfoSupplementaryFile = "";
            _SupplementaryFolder = "";

            // Get base folder of this application
            string currbaseFolder = System.AppDomain.CurrentDomain.BaseDirectory;
            // This is Ixtelin Data Resources
            _ResourcesFolder = Path.Combine(currbaseFolder, FileDefinitions.RESOURCESFOLDERNAME);

            // This is Resources -> Devices
            _ResourcesDevicesFolder = Path.Combine(_ResourcesFolder, FileDefinitions.DEVICES_WITH_AN_S_FOLDERNAME);

            // This is Synapse -> Devices - Core Diving
            string appdataFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            // Resolves to <CommonApplicationData>\Ixtelin\Synapse\Devices, which is shared by all
            // users of the machine.
            _SynapseDevicesFolder = Path.Combine(appdataFolder, FileDefinitions.IXTELIN_FOLDERNAME, FileDefinitions.SYNAPSE_FOLDERNAME, FileDefinitions.DEVICES_WITH_AN_S_FOLDERNAME);

            // This is within Devices folder
            _DeviceInfoSupplementaryFile = Path.Combine(_ResourcesDevicesFolder, FileDefinitions.DEVICEINFOSUPPLEMENTARYXML);
            // This is within Devices folder
            _LocalDevicesInfoFile = Path.Combine(_ResourcesDevicesFolder, FileDefinitions.DEVICEINFOXML);
            // This is within Devices folder
            _SupplementaryFolder = Path.Combine(_ResourcesDevicesFolder, FileDefinitions.SUPPLEMENTARYFOLDERNAME);

            // This is Synapse -> Devices- where's the file accessed by SynapseService - Core Diving
            string synapseDeviceInfoFile = Path.Combine(_SynapseDevicesFolder, FileDefinitions.DEVICEINFOXML);

            // Check if this exists
            if (File.Exists(synapseDeviceInfoFile))
            {
                // The Synapse copy is used when present. Otherwise the local
                // Resources\Devices\DeviceInfo.xml is used, so both info-file getters may return
                // the same path.
                _AvailableDevicesInfoFile = synapseDeviceInfoFile;
            }
            else
            {
                _AvailableDevicesInfoFile = _LocalDevicesInfoFile;

            }
        }

        /// <summary>
        /// Get Resources folder
        /// </summary>
        /// <returns></returns>
        public static string GetResourcesFolder()
        {
            // This is <base directory>\Resources. Its existence is never checked.
            return _ResourcesFolder;
        }
        /// <summary>
        /// Get Folder where devices resources are stored
        /// </summary>
        /// <returns></returns>
        public static string GetResourcesDevicesFolder()
        {
            return _ResourcesDevicesFolder;
        }
        /// <summary>
        /// Get Folder where all synapse compatible devices are stored
        /// </summary>
        /// <returns></returns>
        public static string GetSynapseDevicesFolder()
        {
            return _SynapseDevicesFolder;
        }
        /// <summary>
        /// Get the file which has list of all Devices connected & its status
        /// </summary>
        /// <returns></returns>
        public static string GetAvailableDeviceInfoFile()
        {
            // Either the Synapse or the local DeviceInfo.xml, fixed at type initialization. When
            // neither exists, the local path is returned even though the file is absent.
            return _AvailableDevicesInfoFile;
        }
        /// <summary>
        /// Get the file which has supplementary information for devices
        /// </summary>
        /// <returns></returns>
        public static string GetLocalDeviceInfoSupplementaryFile()
        {
            return _DeviceInfoSupplementaryFile;
        }
        /// <summary>
        /// Get the local file which lists the devices
        /// </summary>
        /// <returns></returns>
        public static string GetLocalDeviceInfoFilePath()
        {
            // Always under the application base directory, whether or not the file exists.
            return _LocalDevicesInfoFile;
        }
        /// <summary>
        /// Get Supplementary folder
        /// </summary>
        /// <returns></returns>
        public static string GetSupplementaryFolder()
        {
            return _SupplementaryFolder;
        }
    }


    /// <summary>
    /// Class definition to uniquely identify a device
    /// </summary>
    public class DeviceItem
    {
        #region Protected definitions
        /// <summary>
        /// Emily Device which allows us to obtain device information
        /// </summary>
        Emily.Common.RzDevice _Device;
        /// <summary>
        /// These are stats of the device
        /// </summary>
        DeviceStats _Stats;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">Emily Device</param>
        public DeviceItem(Emily.Common.RzDevice device)
        {
            // device is stored without a check. PID, VID and EditionPID read through it and throw
            // if it is null.
            _Device = device;
        }
        /// <summary>
        /// Destructor
        /// </summary>
        ~DeviceItem()
        { 
        }
        /// <summary>
        /// Refreshes Device Stats
        /// </summary>
        public void RefreshStats()
        { 
        }
        /// <summary>
        /// Store Stats of the device
        /// </summary>
        public DeviceStats Stats { get { return _Stats; } set { _Stats = value; } }
        /// <summary>
        /// Product Id
        /// </summary>
        public uint PID { get { return _Device.PID; } }
        /// <summary>
        /// Vendor Id
        /// </summary>
        public uint VID { get { return _Device.VID; } }
        /// <summary>
        /// Edition Product Id
        /// </summary>
        public uint EditionPID { get { return _Device.EditionPID; } }
        /// <summary>
        /// Gets the Name
        /// </summary>
        public string Name { get { return "";}}
    }
}
