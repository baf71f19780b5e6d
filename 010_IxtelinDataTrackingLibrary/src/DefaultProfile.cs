using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;


namespace Ixtelin.DataTracking
{
    /// <summary>
    /// This is a Profile parser. It/ can be used to see what a device is capable of
    /// </summary>
    public class DefaultProfile
    {
        /// <summary>
        /// Loads a complete profile of device
        /// </summary>
        /// <param name="deviceName">The Device Name, Which will be used to load its profile</param>
        /// <returns>True if all went well, otherwise False</returns>
        public bool LoadProfile(string deviceName)
        {
            // from the synapse path this is where we can access all device resources
            string deviceResourcesFolder = Path.Combine(ResourcesManager.GetSynapseDevicesFolder(), deviceName);
            // The profiles folder lives under the device's resource folder, which is named by
            // deviceName.
            string deviceProfilesFolderPath = Path.Combine(deviceResourcesFolder, FileDefinitions.PROFILESFOLDERNAME);

            // A missing folder, an empty folder (xmls[0] throws) or a missing DeviceType element
            // all end in the catch below. Only the first file that GetFiles returns is loaded.
            try
            {
                // Check if profile xml exists?
                string[] xmls = Directory.GetFiles(deviceProfilesFolderPath, "*.xml");
                // Switch to the new doc
                _xDoc = XDocument.Load(xmls[0]);
                // Get supported keys
                foreach (XElement keyItem in _xDoc.Descendants("Key"))
                {
                    // Key elements without an id are skipped.
                    if (keyItem.Attribute("id") != null)
                    {
                        _SupportedKeys.Add(keyItem.Attribute("id").Value);
                    }
                }
                // Removes duplicates, including those left from an earlier LoadProfile call on the
                // same instance, because the lists are appended to and never cleared.
                _SupportedKeys = _SupportedKeys.Distinct().ToList();
                ZallaRio.WriteLine("DefaultProfile LoadProfile Keys Done");
                // Get supporte buttons
                foreach (XElement keyItem in _xDoc.Descendants("Button"))
                {
                    if (keyItem.Attribute("id") != null)
                    {
                        _SupportedButtons.Add(keyItem.Attribute("id").Value);
                    }
                }
                _SupportedButtons = _SupportedButtons.Distinct().ToList();
                ZallaRio.WriteLine("DefaultProfile LoadProfile Buttons Done");
                // Get DeviceType
                _DeviceType = _xDoc.Descendants("DeviceType").First().Value;
                // First() above throws when no DeviceType element exists. By then _xDoc and both
                // lists are already set.
                ZallaRio.WriteLine("DefaultProfile LoadProfile [DeviceType :" + _DeviceType + "]");

                // deterimine if device has keymap support
                if (_xDoc.Descendants("ActiveKeymap").Any())
                {
                    // Only ever set to true; a later load of a profile without keymaps does not
                    // clear it.
                    _hasKeymaps = true;
                }
                

            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("DefaultProfile LoadProfile  [" + deviceProfilesFolderPath + ": failed ]");
                ZallaRio.WriteLine("Load profile: " + e.Message);
                // After a partial failure, _xDoc may be non-null, so the IsSupported checks use
                // the partly filled lists instead of accepting everything.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Checks if the key is supported
        /// </summary>
        /// <param name="item">item</param>
        /// <returns></returns>
        public bool IsSupportedKey(string item)
        {
            // Until a profile document has loaded, every key is reported as supported.
            if (_xDoc == null)
            {
                return true;
            }
            // Exact, case-sensitive match against the id attribute values.
            return _SupportedKeys.Contains(item);
        }
        /// <summary>
        /// Checks if the button is supported
        /// </summary>
        /// <param name="item">item</param>
        /// <returns></returns>
        public bool IsSupportedButton(string item)
        {
            // Until a profile document has loaded, every button is reported as supported.
            if (_xDoc == null)
            {
                return true;
            }
            return _SupportedButtons.Contains(item);
        }
        /// <summary>
        /// Gets device type of the device this profile is made for
        /// </summary>
        /// <returns></returns>
        public RzDeviceType GetDeviceType()
        {
            foreach (RzDeviceType item in Enum.GetValues(typeof(RzDeviceType)))
            {
                // Case-insensitive match of the enum member name against the profile text.
                if (item.ToString().ToUpper() == _DeviceType.ToUpper())
                {
                    return item;
                }
            }
            // An empty type (nothing loaded) or an unrecognised type gives None.
            return RzDeviceType.None;
        }
        /// <summary>
        /// does device have keymap support
        /// </summary>
        /// <returns></returns>
        public bool HasKeymapSupport()
        {
            return _hasKeymaps;
        }

        #region Private Variables : List of Supported Keys /Buttons and DeviceType
        /// <summary>
        /// Loaded profile document
        /// </summary>
        XDocument _xDoc;
        /// <summary>
        /// Does the profile have keymaps
        /// </summary>
        bool _hasKeymaps;
        /// <summary>
        /// List Of supported keys
        /// </summary>
        List<string> _SupportedKeys = new List<string>();
        /// <summary>
        /// List Of supported buttons
        /// </summary>
        List<string> _SupportedButtons = new List<string>();
        /// <summary>
        /// Device Type this profile is made for
        /// </summary>
        string _DeviceType = "";
        #endregion
    }
}
