using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;


namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Key, DKM
    /// </summary>
    [XmlType("KEY")]
    public class DKMItem
    {
        /// <summary>
        /// name of the key
        /// </summary>
        [XmlElement("name")]
        public string name = "";
        /// <summary>
        /// id if the key
        /// </summary>
        [XmlElement("id")]
        public string id = "";
    }

    /// <summary>
    /// Scroll Wheel
    /// </summary>
    [XmlType("ScrWhl")]
    public class ScrollWheelItem
    {
        /// <summary>
        /// diameter
        /// </summary>
        [XmlElement("Dia")]
        public double diameter = 26.8; // in  mm
        /// <summary>
        /// clicksPerRevolution
        /// </summary>
        [XmlElement("CPR")]
        public int clicksPerRevolution = 24;
    }
    /// <summary>
    /// Key Distance
    /// </summary>
    [XmlType("KeyDist")]
    public class KeyDistanceItem
    {
        /// <summary>
        /// KeyTravel
        /// </summary>
        [XmlElement("KTravel")]
        public double KeyTravel = 4; // in  mm
        /// <summary>
        /// PeakForce
        /// </summary>
        [XmlElement("PF")]
        public double PeakForce = 60;
    }
    /// <summary>
    /// This is a Properties.XML parser class. This class parses the properties.xml file for keys and DKMs and also optional parameters specific to the device
    /// </summary>
    public class PropParser
    {
        /// <summary>
        /// Load File, must be called to parse file and do its work
        /// </summary>
        /// <param name="devName">Device name whose properties file needs to be loaded</param>
        /// <param name="pid">Pid we are searchinf for</param>
        /// <returns>True if all went well otherwise false</returns>
        public bool Load(string devName, string pid)
        {
            // File name is pid + properties suffix, found under devices folder / devName / xml
            // folder.
            string propFile = pid + FileDefinitions.PROPERTIESXMLSUFFIX;
            string devPropertyFilePath = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), devName, FileDefinitions.XMLFOLDERNAME, propFile);
            try
            {
                // Clear the existing dictionaries
                _SupportedKeys.Clear();
                // Both lookups are emptied first, so a failed load leaves them without the
                // previous device's entries. Key distance and scroll wheel values are not reset
                // and keep earlier values when the new file lacks those elements.
                _SupportedDKMs.Clear();
                // A missing file or malformed XML throws here and is caught below, so Load returns
                // false.
                _xDoc = XDocument.Load(devPropertyFilePath);
                // Store this items for quick settings
                if (_xDoc.Descendants("KeyDist").Any())
                {
                    // Descendants returns an enumerable collection
                    XElement element = _xDoc.Descendants("KeyDist").First();
                    if (element != null)
                    {
                        // A missing attribute casts to null and the current value is kept; a
                        // non-numeric value throws FormatException and Load returns false.
                        _keyDistanceData.KeyTravel = (double?)element.Attribute("KTravel") ?? _keyDistanceData.KeyTravel;
                        _keyDistanceData.PeakForce = (double?)element.Attribute("PF") ?? _keyDistanceData.PeakForce;
                    }
                }
                // Store Scroll Wheel
                if (_xDoc.Descendants("ScrWhl").Any())
                {
                    XElement element = _xDoc.Descendants("ScrWhl").First();
                    if (element != null)
                    {
                        _scrollWheelData.diameter = (double?)element.Attribute("Dia") ?? _scrollWheelData.diameter;
                        _scrollWheelData.clicksPerRevolution = (int?)element.Attribute("CPR") ?? _scrollWheelData.clicksPerRevolution;
                    }
                }
                
                // Store the supported keys
                if (_xDoc.Descendants("KEYLIST").Any())
                {
                    // Descendants returns an enumerable collection
                    XElement element = _xDoc.Descendants("KEYLIST").First();

                    // ToDictionary throws on a duplicate or missing id. If that happens here,
                    // _SupportedKeys stays empty; if it happens for DKMs below, the new keys are
                    // already stored.
                    _SupportedKeys = (from item in element.Descendants("KEY")
                                      select new DKMItem
                                      {
                                          name = (string)item.Attribute("name"),
                                          id = (string)item.Attribute("id"),
                                      }).ToDictionary(k => k.id);

                    // KEY and DKM entries are both taken from the first KEYLIST only.
                    _SupportedDKMs = (from item in element.Descendants("DKM")
                                          select new DKMItem
                                          {
                                              name = (string)item.Attribute("name"),
                                              id = (string)item.Attribute("id"),
                                          }).ToDictionary(k => k.id);
                }
            }
            catch (Exception)
            {
                // Any failure is only logged; callers must check the returned false.
                ZallaRio.WriteLine("PropParser Load  [" + devPropertyFilePath + ": failed ]");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Function to get DKM as a key, this function works only if there is any supportInfo in the properties.xml
        /// </summary>
        /// <param name="id">DKM Id</param>
        /// <returns></returns>
        public DKMItem GetSupported_DKM_as_KEY(string id)
        {
            // Lookup is by exact, case-sensitive id string; unknown ids return null.
            if (_SupportedKeys.ContainsKey(id))
            {
                return _SupportedKeys[id];
            }
            return null;
        }
        /// <summary>
        /// Function to get DKM as a DKM, this function works only if there is any supportInfo in the properties.xml
        /// </summary>
        /// <param name="id">DKM Id</param>
        /// <returns></returns>
        public DKMItem GetSupported_DKM_as_DKM(string id)
        {
            if (_SupportedDKMs.ContainsKey(id))
            {
                return _SupportedDKMs[id];
            }
            return null;
        }
        /// <summary>
        /// Function to get DKM as a DKM, this function works only if there is any supportInfo in the properties.xml
        /// </summary>
        /// <param name="dkmid">DKM Id</param>
        /// <returns></returns>
        public DKMItem GetSupported_DKM_as_DKM(int dkmid)
        {
            // Formats as "0x" plus at least two uppercase hex digits: 10 gives "0x0A", 300 gives
            // "0x12C". Ids in the file must use this exact form to be found.
            string id = string.Format("0x{0, 0:X2}", dkmid);
            return GetSupported_DKM_as_DKM(id);
        }
        /// <summary>
        /// Gets Scroll Wheel Data
        /// </summary>
        /// <returns></returns>
        public ScrollWheelItem GetScrollWheelData()
        {
            // Returns the stored instance, so changes made by the caller change the parser's
            // values.
            return _scrollWheelData;
        }
        /// <summary>
        /// Gets Key Distance Data
        /// </summary>
        /// <returns></returns>
        public KeyDistanceItem GetKeyDistanceData()
        {
            return _keyDistanceData;
        }
        /// <summary>
        /// Loaded properties document
        /// </summary>
        XDocument _xDoc;
        /// <summary>
        /// List Of Keys that are supported
        /// </summary>
        Dictionary<string, DKMItem> _SupportedKeys = new Dictionary<string, DKMItem>();
        /// <summary>
        /// List Of DKMs that are supported
        /// </summary>
        Dictionary<string, DKMItem> _SupportedDKMs = new Dictionary<string, DKMItem>();
        /// <summary>
        /// Key Distance Data
        /// </summary>
        KeyDistanceItem _keyDistanceData = new KeyDistanceItem();
        /// <summary>
        /// Scroll Wheel
        /// </summary>
        ScrollWheelItem _scrollWheelData = new ScrollWheelItem();
    }
}
