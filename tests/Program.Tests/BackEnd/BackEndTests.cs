/*
 * Runs the device back end against the test device enumerator. Tests plug devices into
 * DeviceEnumerator.Devices and let SynapseDataManager or DeviceInputEvents pick them up. They then
 * check the device list, the stats a game session writes and the mouse events raised. The
 * constructor writes a DeviceInfo.xml naming two plugin devices and force-loads it, so only PIDs
 * 1001 and 1002 are known. Dispose stops monitoring, empties the enumerator, reloads the shipped
 * device table and deletes every folder a test may have written. One test checks the stats XML
 * writer on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.DeviceEvents;
using rzdevicedllLib;
using Xunit;

namespace Program.Tests.BackEnd
{
    /// <summary>
    /// Devices plugged into the rzdevicedll stand-in, known through a DeviceInfo.xml made here
    /// </summary>
    public class BackEndTests : IDisposable
    {
        /// <summary>
        /// A new folder per test instance, so runs never share a DeviceInfo.xml.
        /// </summary>
        readonly string _temp = Path.Combine(Path.GetTempPath(), "backend_" + Guid.NewGuid().ToString("N"));

        public BackEndTests()
        {
            Directory.CreateDirectory(_temp);
            string info = Path.Combine(_temp, "DeviceInfo.xml");
            new XElement("Devices",
                Plugin("TestMouse", 1001, "Test Mouse"),
                Plugin("TestKeyboard", 1002, "Test Keyboard")).Save(info);
            // ForceLoad replaces the device table for the whole process until Dispose reloads the
            // shipped file.
            DeviceInformationParser.ForceLoad(info);
        }

        /// <summary>
        /// Builds one PluginDevice entry; both devices share VID 5426 and differ by PID, home
        /// folder and display name.
        /// </summary>
        static XElement Plugin(string home, int pid, string name)
        {
            return new XElement("PluginDevice", new XElement("HomeDirectory", home), new XElement("PID", pid),
                new XElement("VID", 5426), new XElement("Name", name));
        }

        public void Dispose()
        {
            DeviceInputEvents.StopMonitoring();
            DeviceEnumerator.Devices.Clear();
            DeviceInformationParser.ForceLoad(ResourcesManager.GetAvailableDeviceInfoFile());
            Directory.Delete(_temp, true);
            // The data folder and the TestMouse resource folder exist only after some tests, hence
            // the Exists checks; the resource folder comes from the game session test.
            foreach (string dir in new[] { DataFolderManager.GetDataFolder(), Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), "TestMouse") })
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void DevicesAreListedAndTrackedAsTheyComeAndGo()
        {
            // MouseDevice takes PID, edition and counts per inch; the 800 here gives the distances
            // checked in the game session test.
            MouseDevice mouse = new MouseDevice(1001, 3, 800);
            DeviceEnumerator.Devices.Add(mouse);
            DeviceEnumerator.Devices.Add(new Device(9999, 0, 1)); // not a known device
            SynapseDataManager synapse = new SynapseDataManager();
            synapse.Initialize("");
            DeviceManager devices = synapse.Devices;

            // Only the known mouse is listed, because PID 9999 has no DeviceInfo entry. PID and
            // edition come from the device, and home folder and display name from the loaded
            // table.
            DeviceDllDevice listed = Assert.Single(devices.getDeviceList());
            Assert.Equal(new object[] { 1001, 3, 0, "TestMouse", "Test Mouse" },
                new object[] { listed.PID, listed.EditionID, listed.KeyboardLayout, listed.DeviceName, listed.DisplayName });

            // Device's third argument appears as KeyboardLayout: this keyboard lists layout 3.
            DeviceEnumerator.Devices.Add(new Device(1002, 0, 3));
            devices.AddDevice();
            // Calling AddDevice a second time for the same keyboard adds no duplicate, and the
            // list keeps plug order.
            devices.AddDevice();
            Assert.Equal(new[] { "TestMouse", "TestKeyboard" }, devices.getDeviceList().Select(d => d.DeviceName));
            Assert.Equal(3, devices.getDeviceList()[1].KeyboardLayout);

            DeviceEnumerator.Devices.Remove(mouse);
            // RemoveDevice drops whatever the enumerator no longer holds, which is why the mouse
            // is unplugged first.
            devices.RemoveDevice();
            Assert.Equal("TestKeyboard", Assert.Single(devices.getDeviceList()).DeviceName);
        }

        [Fact]
        public void GameSessionWritesTheDeviceCountsToTheCacheStats()
        {
            // Properties for PID 1001: a 24 mm wheel with 24 clicks per rotation and one DKM key,
            // id 0x05, used for the wheel distance and DKM count below.
            string xmlFolder = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), "TestMouse", "xml");
            Directory.CreateDirectory(xmlFolder);
            new XElement("Properties", new XElement("ScrWhl", new XAttribute("Dia", 24), new XAttribute("CPR", 24)),
                new XElement("KEYLIST", new XElement("DKM", new XAttribute("id", "0x05"), new XAttribute("name", "M1"))))
                .Save(Path.Combine(xmlFolder, "1001_prop.xml"));
            MouseDevice mouse = new MouseDevice(1001, 3, 800);
            DeviceEnumerator.Devices.Add(mouse);
            SynapseDataManager synapse = new SynapseDataManager();
            synapse.Initialize("");
            mouse.PressButton(1); // before the game: reset away

            synapse.Devices.GameStart("Some Game");
            for (int i = 0; i < 3; i++)
            {
                mouse.PressButton(1);
            }
            mouse.PressButton(8);
            mouse.PressButton(8);
            mouse.PressDkm(5);
            mouse.PressKey(0x48, 2); // E0 48: Up, through the shipped key table
            // At 800 counts per inch, 800 counts are one inch, 2.54 cm, and 400 counts are 1.27
            // cm; the totals keep no sign.
            mouse.Move(800, -400);
            mouse.UseMapping(MAPPINGTYPE.MAPPINGTYPE_MACRO);
            // GameStop returns the stats files it wrote, as paths relative to the cache Stats
            // folder.
            List<string> written = synapse.Devices.GameStop("Some Game", "{guid}");

            string relative = Assert.Single(written);
            XElement today = XDocument.Load(Path.Combine(DataFolderManager.GetCacheFolder(), "Stats", relative)).Root.Element("Today");
            Assert.Equal("3", today.Descendants("Button").Single(b => (string)b.Attribute("id") == "0x01").Value);
            Assert.Equal("2", today.Descendants("Button").Single(b => (string)b.Attribute("id") == "0x09").Value); // scroll up, id 8 shown as 9
            Assert.Equal("1", today.Descendants("DKM").Single(b => (string)b.Attribute("id") == "0x05").Value);
            Assert.Equal("1", today.Descendants("Key").Single(k => (string)k.Attribute("id") == "070052").Value);
            Assert.Equal("2.54", today.Element("MouseDistance").Element("TotalDistanceX").Value);
            Assert.Equal("1.27", today.Element("MouseDistance").Element("TotalDistanceY").Value);
            // The wheel's rim is π × 24 ≈ 75.4 mm, and two clicks are 2/24 of it, 6.28 mm, shown
            // as 0.63 cm.
            Assert.Equal("0.63", today.Element("MouseDistance").Element("WheelRotation").Value); // 2 clicks of 24 on a 24 mm wheel
            // UseMapping with the macro type counts one macro.
            Assert.Equal("1", today.Element("Macros").Value);

            // A device descriptor is written to the local Stats folder under home TestMouse,
            // edition 3 and layout 0.
            DeviceDescriptorFile dd = DeviceDescriptorFile.Load(Path.Combine(DataFolderManager.GetLocalFolder(), "Stats", "TestMouse", "3", "0", "devicedescriptor.xml"));
            Assert.Equal(new object[] { 1001, 3, "TestMouse", "Test Mouse" }, new object[] { dd.PID, dd.EID, dd.HomeDirectory, dd.DisplayName });
        }

        [Fact]
        public void GameStopStillWritesTheDevicesAfterOneThatFails()
        {
            MouseDevice mouse = new MouseDevice(1001, 0, 800);
            Device keyboard = new Device(1002, 0, 1);
            DeviceEnumerator.Devices.AddRange(new Device[] { mouse, keyboard });
            SynapseDataManager synapse = new SynapseDataManager();
            synapse.Initialize("");
            DeviceManager devices = synapse.Devices;
            devices.GameStart("Game");

            DeviceEnumerator.Devices.Remove(mouse); // unplugged during the game: it answers no more
            // The game id is null here. The stop still returns the keyboard's file, under home
            // TestKeyboard, edition 0, layout 1.
            List<string> written = devices.GameStop("Game", null);

            Assert.Equal(Path.Combine("TestKeyboard", "0", "1", "Game.xml"), Assert.Single(written));
        }

        [Fact]
        public void LocalStatsXmlHoldsThePeriodsAndUpdatesOne()
        {
            // Both TotalHours on the data and the hours argument are 1.5; only the root TotalHours
            // element is checked.
            StatsData stats = new StatsData { TotalHours = 1.5, TotalGames = 1, Macros = 4 };
            stats.ButtonList.Add(new Button { Id = 2, Value = 7 });
            string path = Path.Combine(_temp, "game.xml");
            XMLStatsWriter writer = new XMLStatsWriter();

            // A fresh file puts the session's values in Today and Month1, and zeros in every other
            // period.
            writer.CreateLocalStatsXML(stats, path, 1.5, new DateTime(2026, 3, 4, 5, 6, 7));

            XElement app = XDocument.Load(path).Root;
            // LastUpdate is written as yyyy-MM-dd HH:mm:ss, the form the offline test in
            // AnalyticsTests writes back.
            Assert.Equal("2026-03-04 05:06:07", app.Element("LastUpdate").Value);
            Assert.Equal("1.5", app.Element("TotalHours").Value);
            Assert.Equal("7", app.Element("Today").Element("ButtonList").Element("Button").Value);
            Assert.Equal("7", app.Element("Months").Element("Month1").Element("ButtonList").Element("Button").Value);
            Assert.Equal("0", app.Element("Yesterday").Element("ButtonList").Element("Button").Value);
            Assert.Equal("0", app.Element("Months").Element("Month2").Element("Macros").Value);

            XDocument doc = XDocument.Load(path);
            stats.ButtonList[0].Value = 9;
            // updateElements changes one named period in the loaded document; the asserts read
            // that document, not the file, and the button id comes out in hex.
            writer.updateElements(stats, doc, "Yesterday");
            Assert.Equal("9", doc.Root.Element("Yesterday").Element("ButtonList").Element("Button").Value);
            Assert.Equal("0x02", (string)doc.Root.Element("Yesterday").Element("ButtonList").Element("Button").Attribute("id"));
        }

        [Fact]
        public void MouseClickOfAMonitoredMouseIsRaised()
        {
            Device keyboard = new Device(1002, 0, 1);
            MouseDevice mouse = new MouseDevice(1001, 3, 800);
            DeviceEnumerator.Devices.AddRange(new Device[] { keyboard, mouse });
            List<string> events = new List<string>();
            // The handler receives button, state, the device's home folder and its edition.
            OnRzMouseEventDelegate handler = (button, state, name, edition) => events.Add(button + " " + state + " " + name + " " + edition);
            DeviceInputEvents.OnRzMouseButton += handler;
            try
            {
                Assert.True(DeviceInputEvents.StartMonitoring());
                mouse.PressButton(2);
                // Only presses reach the list: this release adds no entry, and the keyboard raises
                // none.
                mouse.ReleaseButton(2);
                mouse.PressButton(1);
                // After StopMonitoring, the next press is not seen.
                DeviceInputEvents.StopMonitoring();
                mouse.PressButton(1);
            }
            finally
            {
                // The event is static, so the handler is removed even on failure to keep it out of
                // later tests.
                DeviceInputEvents.OnRzMouseButton -= handler;
            }

            Assert.Equal(new[] { "Right Pressed TestMouse 3", "Left Pressed TestMouse 3" }, events);
        }
    }
}
