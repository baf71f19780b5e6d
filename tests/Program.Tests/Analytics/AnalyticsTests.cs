/*
 * Drives the history manager and a whole game session of the analytics code against real files.
 * Each map and merge test writes cache stats or maps under Data/Cache, merges them, and reads back
 * what lands under Data/Local or the offline copy. The constructor moves the process into a fresh
 * temp folder so every relative Data path resolves there, and Dispose moves it back before
 * deleting that folder. The merge tests pass explicit dates so day, week and all-time periods can
 * be stepped through. The last test instead runs sessions through AnalyticsDataManager with a test
 * mouse taken from the device enumerator.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.Common.Utils;
using PririDex;
using rzdevicedllLib;
using Xunit;

namespace Program.Tests.Analytics
{
    /// <summary>
    /// DataHistoryManager works in Data/... of the current directory: a temp folder here
    /// </summary>
    public class AnalyticsTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put the process back where the runner had it, since the current
        /// directory is process-wide and later tests rely on it.
        /// </summary>
        readonly string _oldDir = Environment.CurrentDirectory;
        /// <summary>
        /// A new folder per test instance, so files left by another test or run never feed a merge.
        /// </summary>
        readonly string _temp = Path.Combine(Path.GetTempPath(), "analytics_" + Guid.NewGuid().ToString("N"));

        public AnalyticsTests()
        {
            Directory.CreateDirectory(_temp);
            // From here on, the helpers' relative Data paths resolve inside the temp folder.
            Environment.CurrentDirectory = _temp;
            AnalyticsSettings.Initialize();
        }

        public void Dispose()
        {
            // Restored before the delete, because on Windows a folder that is a process's current
            // directory cannot be removed.
            Environment.CurrentDirectory = _oldDir;
            Directory.Delete(_temp, true);
        }

        /// <summary>
        /// Writes one session's cache file: a single button, id 1, pressed clicks times, with zero
        /// hours, at the cache path that matches the Dev/0/0/Game.xml argument the merges below
        /// pass.
        /// </summary>
        static void WriteCacheStats(int clicks)
        {
            StatsData stats = new StatsData();
            stats.ButtonList.Add(new Button { Id = 1, Value = clicks });
            Directory.CreateDirectory(Path.Combine("Data", "Cache", "Stats", "Dev", "0", "0"));
            new XMLStatsWriter().CreateLocalStatsXML(stats, Path.Combine("Data", "Cache", "Stats", "Dev", "0", "0", "Game.xml"), 0, DateTime.UtcNow);
        }

        /// <summary>
        /// Reads the first button's count in one period of the merged local file; Single throws
        /// when the period element is absent or repeated, so a missing period fails the test
        /// instead of reading as zero.
        /// </summary>
        static int Clicks(string period)
        {
            XElement app = XDocument.Load(Path.Combine("Data", "Local", "Stats", "Dev", "0", "0", "Game.xml")).Root;
            return (int)app.Descendants(period).Single().Element("ButtonList").Element("Button");
        }

        /// <summary>
        /// Serializes a uint grid with BinaryFormatter, creating its folder first; the map merges
        /// below read these files from the cache.
        /// </summary>
        static void WriteGrid(string path, uint[,] grid)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = File.Create(path))
            {
                new BinaryFormatter().Serialize(fs, grid);
            }
        }

        [Fact]
        public void SessionStatsMergeIntoHistoryAcrossDaysAndWeeks()
        {
            DataHistoryManager history = new DataHistoryManager();
            DateTime now = DateTime.UtcNow; // the week is told against the clock
            string file = Path.Combine("Dev", "0", "0", "Game.xml");

            WriteCacheStats(3);
            history.MergeDataStats(file, "Game", 1, now.AddDays(-8)); // no history yet: new file
            // The first merge seeds every period from the cache's 3 clicks, and Yesterday exists
            // but holds 0.
            Assert.Equal(new[] { 3, 3, 0, 3 }, new[] { Clicks("Today"), Clicks("ThisWeek"), Clicks("Yesterday"), Clicks("AllTime") });

            // The cache file is not rewritten, so the same 3 clicks merge again: Today and AllTime
            // reach 6, and LastSession holds only this session's 3.
            history.MergeDataStats(file, "Game", 1, now.AddDays(-8).AddMinutes(1)); // same day
            Assert.Equal(new[] { 6, 6, 3 }, new[] { Clicks("Today"), Clicks("AllTime"), Clicks("LastSession") });

            WriteCacheStats(2);
            // One day on, Today restarts at 2 and the earlier day's 6 moves to Yesterday. ThisWeek
            // is 2, not 8, so the earlier day counted as an older week. AllTime is 6 + 2 = 8.
            history.MergeDataStats(file, "Game", 1, now.AddDays(-7)); // next day, another week than now
            Assert.Equal(new[] { 2, 6, 2, 8 }, new[] { Clicks("Today"), Clicks("Yesterday"), Clicks("ThisWeek"), Clicks("AllTime") });

            // Seven days on, Yesterday is 0 because no session fell on the day before, and
            // ThisWeek restarts at this merge's 2.
            history.MergeDataStats(file, "Game", 1, now); // a week later
            Assert.Equal(new[] { 2, 0, 2 }, new[] { Clicks("Today"), Clicks("Yesterday"), Clicks("ThisWeek") });

            history.MergeDataStats(file, "Game", 0.5, now); // same week
            // After the 0.5-hour merge, Today and ThisWeek are 2 + 2 = 4 and AllTime is 8 + 2 + 2
            // = 12. TotalGames counts the five merges, and TotalHours sums 1 + 1 + 1 + 1 + 0.5 =
            // 4.5.
            Assert.Equal(new[] { 4, 4, 12 }, new[] { Clicks("Today"), Clicks("ThisWeek"), Clicks("AllTime") });
            XElement allTime = XDocument.Load(Path.Combine("Data", "Local", "Stats", file)).Root.Element("AllTime");
            Assert.Equal(new[] { "5", "4.5" }, new[] { allTime.Element("TotalGames").Value, allTime.Element("TotalHours").Value });
        }

        [Fact]
        public void MapsMergeIntoHistoryFilesTheUiLoads()
        {
            DataHistoryManager history = new DataHistoryManager();
            // A screen-sized grid with two set cells, 5 at (10, 20) and 1 at (30, 40); the same
            // grid feeds the mouse map and the heat map of device folder Dev/1/0.
            uint[,] grid = new uint[1920, 1080];
            grid[10, 20] = 5;
            grid[30, 40] = 1;
            WriteGrid(Path.Combine("Data", "Cache", "Mousemaps", "Game.dat"), grid);
            WriteGrid(Path.Combine("Data", "Cache", "Heatmaps", "Dev", "1", "0", "Game.dat"), grid);
            DateTime now = DateTime.UtcNow;

            // Two sessions merge the same cache files, so today and all-time values can be checked
            // against sums of the grid.
            for (int session = 0; session < 2; session++)
            {
                history.MergeMouseMove("Game", "Game", 1, now);
                history.MergeHeatMap(Path.Combine("Dev", "1", "0"), "Game", "Game", now, 1);
            }

            string mouse = Path.Combine(_temp, "Data", "Local", "Mousemaps", "Game");
            MapDataMouse today = new MapDataMouse { DataFilePath = mouse + FileDefinitions.TODAYSUFFIX + ".dat" };
            Assert.True(today.Load());
            // Points are compared as x,y,value strings, in the order Load returns them.
            Assert.Equal(new[] { "10,20,10", "30,40,1" }, today.Points.Select(p => p.X + "," + p.Y + "," + p.Value));
            // LastSession holds only the second merge, so its first point keeps the cache's 5.
            MapDataMouse last = new MapDataMouse { DataFilePath = mouse + FileDefinitions.LASTSESSIONSUFFIX + ".dat" };
            Assert.True(last.Load());
            Assert.Equal(5u, last.Points.First().Value);
            // The .xml log beside the mouse map's .dat files counts one game for each merge.
            Assert.Equal("2", XDocument.Load(mouse + ".xml").Root.Element("AllTime").Element("TotalGames").Value);

            MapDataHeatmap heat = new MapDataHeatmap();
            // The all-time heat map sums both sessions: 5 + 5 = 10 and 1 + 1 = 2.
            heat.Load(Path.Combine(_temp, "Data", "Local", "Heatmaps", "Dev", "1", "0", "Game" + FileDefinitions.ALLTIMESUFFIX + ".dat"), "");
            Assert.Equal(new[] { "10,20,10", "30,40,2" }, heat.HeatPoints.Select(p => p.X + "," + p.Y + "," + p.Heat));
        }

        [Fact]
        public void MapsGoToTheOfflineCopyAndComeBackWithStalePeriodsReset()
        {
            DataHistoryManager history = new DataHistoryManager();
            uint[,] grid = new uint[1920, 1080];
            grid[1, 2] = 3;
            WriteGrid(Path.Combine("Data", "Cache", "Mousemaps", "Game.dat"), grid);
            // One session seeds the local mouse maps that the offline copy then carries.
            history.MergeMouseMove("Game", "Game", 1, DateTime.UtcNow);
            history.InitOffline();
            history.CopyToOffline();
            // The copy sits in a per-user folder named by the current user code.
            string offline = Path.Combine("Data", "Offline", AnalyticsSettings.GetCurrentUserCode(), "Mousemaps");
            Assert.True(File.Exists(Path.Combine(offline, "Game_allTime.dat")));

            // Clearing local stats removes Data/Local entirely, so whatever appears there next
            // came back from the offline copy.
            history.InitLocalStats();
            Assert.False(Directory.Exists(Path.Combine("Data", "Local")));
            XDocument log = XDocument.Load(Path.Combine(offline, "Game.xml"));
            // Backdating LastUpdate by eight days makes the copy stale on its way back; the text
            // uses the same yyyy-MM-dd HH:mm:ss form that CreateLocalStatsXML writes.
            log.Root.Element("LastUpdate").Value = DateTime.UtcNow.AddDays(-8).ToString("yyyy-MM-dd HH:mm:ss");
            log.Save(Path.Combine(offline, "Game.xml"));
            history.CopyFromOffline();

            string local = Path.Combine(_temp, "Data", "Local", "Mousemaps", "Game");
            MapDataMouse allTime = new MapDataMouse { DataFilePath = local + "_allTime.dat" };
            MapDataMouse today = new MapDataMouse { DataFilePath = local + "_today.dat" };
            MapDataMouse week = new MapDataMouse { DataFilePath = local + "_week.dat" };
            // The all-time map keeps its single cell of 3, while the day and week maps come back
            // empty because their period has passed.
            Assert.True(allTime.Load() && today.Load() && week.Load());
            Assert.Equal(3u, Assert.Single(allTime.Points).Value);
            Assert.Empty(today.Points);
            Assert.Empty(week.Points);

            // A second InitOffline deletes the offline folder written above.
            history.InitOffline();
            Assert.False(Directory.Exists(offline));
        }

        [Fact]
        public void WholeSessionStatsReachDataLocal()
        {
            // Only PID 1001 is described, so this session's stats land under the home folder
            // TestMouse.
            string info = Path.Combine(_temp, "DeviceInfo.xml");
            new XElement("Devices", new XElement("PluginDevice", new XElement("HomeDirectory", "TestMouse"),
                new XElement("PID", 1001), new XElement("VID", 5426), new XElement("Name", "Test Mouse"))).Save(info);
            DeviceInformationParser.ForceLoad(info);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory; // the app folder, as the program runs
            // PID 1001, edition 0: the stats path below is home folder, edition, then 0.
            MouseDevice mouse = new MouseDevice(1001, 0, 800);
            DeviceEnumerator.Devices.Add(mouse);
            try
            {
                AnalyticsDataManager analytics = new AnalyticsDataManager();
                analytics.GameStopped("Some Game", "{5e1ec7ed-0000-0000-0000-000000000001}"); // the host connected while the game ran: no start
                // The stray stop above must not count: TotalGames is 1 after the one real session.
                analytics.GameStarted("Some Game", "{5e1ec7ed-0000-0000-0000-000000000001}");
                mouse.PressButton(1);
                mouse.PressButton(1);
                mouse.PressKey(0x48, 2); // E0 48: Up
                analytics.GameStopped("Some Game", "{5e1ec7ed-0000-0000-0000-000000000001}");

                // The finished session is merged straight into the local Stats folder, under
                // TestMouse/0/0.
                XElement app = XDocument.Load(Path.Combine(DataFolderManager.GetLocalFolder(), "Stats", "TestMouse", "0", "0", "Some Game.xml")).Root;
                Assert.Equal("2", app.Element("Today").Element("ButtonList").Element("Button").Value);
                Assert.Equal("1", app.Element("AllTime").Element("TotalGames").Value);
                Assert.True(double.Parse(app.Element("AllTime").Element("TotalHours").Value, System.Globalization.CultureInfo.InvariantCulture) < 1);
                // The Up key is filed under HID usage page 07, usage 0x52, the keyboard Up arrow.
                Assert.Equal("1", app.Element("Today").Descendants("Key").Single(k => (string)k.Attribute("id") == "070052").Value);

                analytics.GameStarted("Some Game", "{5e1ec7ed-0000-0000-0000-000000000001}");
                mouse.PressButton(2); // right: first used in the second session of the day
                analytics.GameStopped("Some Game", "{5e1ec7ed-0000-0000-0000-000000000001}");
                app = XDocument.Load(Path.Combine(DataFolderManager.GetLocalFolder(), "Stats", "TestMouse", "0", "0", "Some Game.xml")).Root;
                // A button first used in the day's second session still gets its own Today entry,
                // its id written in hex as 0x02.
                Assert.Equal("1", app.Element("Today").Descendants("Button").Single(b => (string)b.Attribute("id") == "0x02").Value);
            }
            finally
            {
                // The enumerator and the loaded device table are static and shared with other
                // tests, so both are reset here even when an assert fails. Dispose deletes only
                // the temp folder, so the data folder is removed here too.
                DeviceEnumerator.Devices.Clear();
                DeviceInformationParser.ForceLoad(ResourcesManager.GetAvailableDeviceInfoFile());
                Directory.Delete(DataFolderManager.GetDataFolder(), true);
            }
        }
    }
}
