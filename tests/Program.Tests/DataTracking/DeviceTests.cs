using System;
using System.IO;
using System.Xml.Linq;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.Emily.Common;
using Xunit;

namespace Program.Tests.DataTracking
{
    /// <summary>
    /// Device folders go under fixed app and Synapse roots, so each instance uses a unique device
    /// name and removes those folders in Dispose.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "dt_" + Guid.NewGuid().ToString("N"));
        // device folders live at fixed places (app Resources, Synapse's ProgramData): a unique name, removed afterwards
        readonly string _dev = "TestDev" + Guid.NewGuid().ToString("N");

        public DeviceTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
            // Only some tests create a device folder under each root, so each one is checked
            // before it is deleted.
            foreach (string root in new[] { ResourcesManager.GetResourcesDevicesFolder(), ResourcesManager.GetSynapseDevicesFolder() })
            {
                if (Directory.Exists(Path.Combine(root, _dev)))
                    Directory.Delete(Path.Combine(root, _dev), true);
            }
        }

        [Fact]
        public void DeviceCatalogueFindsDevicesByPidEditionAndSku()
        {
            string supplementary = Path.Combine(_dir, "DeviceInfo.Supplementary.xml");
            new XDocument(new XElement("PluginInfo", new XElement("PluginDevices",
                new XElement("PluginDevice", new XElement("Name", "Widow Stealth"), new XElement("PID", "516"), new XElement("Id", "7"), new XElement("SKU", "RZ03-0139")),
                new XElement("PluginDevice", new XElement("Name", "Widow Plain"), new XElement("PID", "516"), new XElement("Id", "3"))))).Save(supplementary);
            string deviceInfo = Path.Combine(_dir, "DeviceInfo.xml");
            new XDocument(new XElement("Devices", new XElement("PluginDevice",
                new XElement("HomeDirectory", "BlackWidow"), new XElement("PID", "516"), new XElement("VID", "5426"), new XElement("Name", "Black Widow"),
                new XElement("Editions", new XElement("Edition", new XElement("Id", "2"), new XElement("MenuName", "Black Widow 2013")))))).Save(deviceInfo);

            // Both catalogues are shared static state. The front-end fixture reloads the shipped
            // DeviceInfo file when it is done, so a loaded catalogue is expected to outlive a
            // single test.
            DeviceInfoSupplementary.ForceLoad(supplementary);
            DeviceInformationParser.ForceLoad(deviceInfo);

            // DisplayName comes from the Name element and Name from HomeDirectory: "Black Widow"
            // against "BlackWidow".
            Assert.Equal("Black Widow", DeviceInformationParser.GetDeviceInfobyPID(516).DisplayName);
            Assert.Equal("BlackWidow", DeviceInformationParser.GetDeviceInfobyPID(516).Name);
            Assert.Equal("Black Widow 2013", DeviceInformationParser.GetDeviceInfobyPIDEdition(new DevicePIDEdition(516, 2)).DisplayName);
            // The SKU asked for is longer than the catalogue's "RZ03-0139" and still finds that
            // entry.
            DeviceInformation bySku = DeviceInformationParser.GetDeviceInfobyPIDSKU(new DevicePIDSKU(516, "RZ03-0139-US"));
            Assert.Equal("Widow Stealth", bySku.DisplayName);
            Assert.Equal(7, bySku.EditionID);
            // Edition 7 exists only in the supplementary file, yet the edition lookup returns the
            // very object the SKU lookup gave.
            Assert.Same(bySku, DeviceInformationParser.GetDeviceInfobyPIDEdition(new DevicePIDEdition(516, 7)));
            // An unknown PID gives null, not an exception.
            Assert.Null(DeviceInformationParser.GetDeviceInfobyPID(999));
            Assert.True(DeviceInformationParser.hasSKU(516));
            Assert.Equal("Widow Plain", DeviceInfoSupplementary.GetDeviceInfobyPIDEditionID(516, 3).Name);
            // Unlike the parser's lookup above, this one is given the SKU exactly as listed.
            Assert.Equal("7", DeviceInfoSupplementary.GetDeviceInfobyPIDSKU(516, "RZ03-0139").Id);
            // Both entries share PID 516 and are kept apart by their Id, so the count is 2.
            Assert.Equal(2, DeviceInfoSupplementary.Devices.Count);
        }

        [Fact]
        public void DeviceDescriptorFileKeepsTheDeviceTypeByName()
        {
            string path = Path.Combine(_dir, "devicedescriptor.xml");
            DeviceDescriptorFile written = new DeviceDescriptorFile(path) { PID = 516, EID = 2, Layout = 1, DisplayName = "Black Widow", HomeDirectory = "BlackWidow", DeviceType = RzDeviceType.Keypad, HasKeymapSupport = 1 };
            Assert.True(written.Save());
            // The device type is written by enum name, not by number.
            Assert.Equal("Keypad", XDocument.Load(path).Root.Element("devicetype").Value);

            DeviceDescriptorFile read = DeviceDescriptorFile.Load(path);
            Assert.Equal(RzDeviceType.Keypad, read.DeviceType);
            Assert.Equal(516, read.PID);
            Assert.Equal(2, read.EID);
            Assert.Equal("BlackWidow", read.HomeDirectory);
            // A missing file still loads, with DeviceType None.
            Assert.Equal(RzDeviceType.None, DeviceDescriptorFile.Load(Path.Combine(_dir, "none.xml")).DeviceType);
        }

        [Fact]
        public void DeviceCapabilitiesComeFromPropertiesAndProfile()
        {
            // Properties are read from <devices folder>/<device>/xml/<PID>_prop.xml.
            string xmlDir = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), _dev, "xml");
            Directory.CreateDirectory(xmlDir);
            new XDocument(new XElement("Device", new XElement("KeyDist", new XAttribute("KTravel", "3.5"), new XAttribute("PF", "45")),
                new XElement("ScrWhl", new XAttribute("Dia", "30"), new XAttribute("CPR", "20")),
                new XElement("KEYLIST", new XElement("KEY", new XAttribute("name", "A"), new XAttribute("id", "070004")),
                    new XElement("DKM", new XAttribute("name", "M1"), new XAttribute("id", "0x01"))))).Save(Path.Combine(xmlDir, "516_prop.xml"));

            PropParser prop = new PropParser();
            Assert.True(prop.Load(_dev, "516"));
            Assert.Equal("A", prop.GetSupported_DKM_as_KEY("070004").name);
            // The DKM id is the text "0x01" in the file and is looked up here as the number 1.
            Assert.Equal("M1", prop.GetSupported_DKM_as_DKM(1).name);
            Assert.Null(prop.GetSupported_DKM_as_KEY("070005"));
            Assert.Equal(20, prop.GetScrollWheelData().clicksPerRevolution);
            Assert.Equal(45, prop.GetKeyDistanceData().PeakForce);
            // There is no 517_prop.xml, so Load returns false.
            Assert.False(new PropParser().Load(_dev, "517"));

            // a key distance or scroll wheel without one of its attributes still lets the key list load
            new XDocument(new XElement("Device", new XElement("KeyDist", new XAttribute("KTravel", "2")), new XElement("ScrWhl"),
                new XElement("KEYLIST", new XElement("KEY", new XAttribute("name", "B"), new XAttribute("id", "070005"))))).Save(Path.Combine(xmlDir, "518_prop.xml"));
            Assert.True(prop.Load(_dev, "518"));
            Assert.Equal("B", prop.GetSupported_DKM_as_KEY("070005").name);

            StatsData stats = new StatsData { DeviceName = _dev, PID = 516 };      // the setters load the properties
            // PID 516 selects 516_prop.xml, giving Dia 30 and KTravel 3.5.
            Assert.Equal(30, stats.ScrollWheelData.diameter);
            Assert.Equal(3.5, stats.KeyDistanceData.KeyTravel);

            string profiles = Path.Combine(ResourcesManager.GetSynapseDevicesFolder(), _dev, "Profiles");
            Directory.CreateDirectory(profiles);
            // "KEYBOARD" in upper case is expected to come back as RzDeviceType.Keyboard. The
            // ActiveKeymap element is present, and keymap support is expected.
            new XDocument(new XElement("Profile", new XElement("DeviceType", "KEYBOARD"), new XElement("ActiveKeymap"),
                new XElement("Key", new XAttribute("id", "070004")), new XElement("Button", new XAttribute("id", "0x01")))).Save(Path.Combine(profiles, "default.xml"));

            DefaultProfile profile = new DefaultProfile();
            Assert.True(profile.IsSupportedKey("070005"));                       // nothing loaded: all keys pass
            Assert.True(profile.LoadProfile(_dev));
            Assert.Equal(RzDeviceType.Keyboard, profile.GetDeviceType());
            Assert.True(profile.HasKeymapSupport());
            Assert.True(profile.IsSupportedKey("070004"));
            // Once a profile is loaded, only the keys it lists pass.
            Assert.False(profile.IsSupportedKey("070005"));
            Assert.True(profile.IsSupportedButton("0x01"));
            // A device folder with no profile makes LoadProfile return false.
            Assert.False(new DefaultProfile().LoadProfile(_dev + "X"));
        }

        [Fact]
        public void ScanCodesMapToHidUsagesAndLabelsFromShippedKeyTable()
        {
            // The key table ships in the output's Resources/Devices folder, and every lookup below
            // reads it.
            Assert.True(File.Exists(Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), "kbddef.dat")));
            Assert.Equal("070004", KeyCodeGenerator.getHIDInfo(new sKeyState { m_Scancode = 0x1E, m_Extended = 0 }));
            // The same scan code 0x48 gives "070052" with m_Extended = 2 and "070060" with 0.
            Assert.Equal("070052", KeyCodeGenerator.getHIDInfo(new sKeyState { m_Scancode = 0x48, m_Extended = 2 }));   // E0 48: Up
            Assert.Equal("070060", KeyCodeGenerator.getHIDInfo(new sKeyState { m_Scancode = 0x48, m_Extended = 0 }));   // 48: Num 8
            Assert.Equal("0700E4", KeyCodeGenerator.getHIDInfo(new sKeyState { m_Scancode = 0x1D, m_Extended = 2 }));   // Right Ctrl
            // An unknown scan code gives null.
            Assert.Null(KeyCodeGenerator.getHIDInfo(new sKeyState { m_Scancode = 0x7F, m_Extended = 0 }));
            Assert.Equal("A", KeyCodeGenerator.GetKeyLabel("070004"));
            Assert.Equal("Space", KeyCodeGenerator.GetKeyLabel("07002C"));
            Assert.Equal("Pause", KeyCodeGenerator.GetKeyLabel("070048"));
            // An unknown usage gives an empty label, not null.
            Assert.Equal("", KeyCodeGenerator.GetKeyLabel("07FFFF"));
        }

        [Fact]
        public void LiveDeviceWrapperReportsTheSdkDevice()
        {
            // The SDK device's values come through as uint.
            DeviceItem item = new DeviceItem(new RzDevice { PID = 516, VID = 0x1532, EditionPID = 7 });
            Assert.Equal(516u, item.PID);
            Assert.Equal(0x1532u, item.VID);
            Assert.Equal(7u, item.EditionPID);
        }
    }
}
