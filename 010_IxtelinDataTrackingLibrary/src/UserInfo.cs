/*
 * XML shapes for the device list file. The root element is PluginInfo, the devices sit inside a
 * PluginDevices element, and each device is a PluginDevice element whose fields are child elements
 * with the same names. Every field defaults to an empty string. FolderName is marked XmlIgnore, so
 * serialization leaves it out, although DeviceInfoSupplementary reads it by element name when the
 * element is present.
 */
using System.Xml.Serialization;

namespace Ixtelin.DataTracking
{
    [XmlRoot("PluginInfo")]
    public class PluginInfo
    {
        [XmlArray("PluginDevices")]
        public System.Collections.Generic.List<PluginDevice> Devices = new System.Collections.Generic.List<PluginDevice>();
    } // pluginInfo

    [XmlType("PluginDevice")]
    public class PluginDevice
    {
        [XmlElement("Name")]
        public string Name = "";
        [XmlElement("PID")]
        public string PID = "";
        [XmlElement("Id")]
        public string Id = "";
        [XmlElement("Details")]
        public string Details = "";
        [XmlIgnore]
        public string FolderName = "";
        [XmlElement("HomeDirectory")]
        public string HomeDirectory = "";
        [XmlElement("ImageFileName")]
        public string ImageFileName = "";
        [XmlElement("ThumbFileName")]
        public string ThumbFileName = "";
        [XmlElement("SKU")]
        public string SKU = "";
        [XmlElement("DisplayName")]
        public string DisplayName = "";
    } // pluginDevice
}
