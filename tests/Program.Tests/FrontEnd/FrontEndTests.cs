/*
 * Builds one shared environment for the data-model tests and then checks what a freshly started
 * FrontEndManager reads back from it. The fixture sets the current directory to the test binary
 * folder and starts the game-scanner test service. It writes device info and per-device profiles,
 * registers a detected game, plays two recorded sessions on the simulated mouse, and merges
 * serialized cursor grids into mouse-map and heatmap history. Each test calls Start, which runs
 * Initialize and then Load, and asserts on game order, devices, statistics, map paths and hours,
 * keyboard layouts, units and user folders. Dispose restores the directory, device list and device
 * info, and deletes every folder written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Linq;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.FrontEnd;
using Ixtelin.GameScannerCommon;
using PririDex;
using Program.Tests.GameScannerClient;
using rzdevicedllLib;
using Xunit;
using static Ixtelin.GameScannerCommon.Common;
using Client = Ixtelin.GameScannerClient.GameScannerClient;

namespace Program.Tests.FrontEnd
{
    /// <summary>
    /// The app folder (where 001 and 010 keep Data and Resources) is the test's own folder; 006 writes in Data of the
    /// current directory, so that is the app folder here too. Two devices of the rzdevicedll stand-in play two games
    /// through 006's start, 006 merges a cursor map per game and a heatmap of a third game, which only the game scanner
    /// stand-in knows.
    /// </summary>
    public class FrontEndFixture : IDisposable
    {
        /// <summary>
        /// Serves as the data model's app folder and, once the constructor sets it as the current
        /// directory, as the root of the relative "Data" paths that Grid and the history manager
        /// write under.
        /// </summary>
        public readonly string App = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The GUID makes the folder unique per fixture, so repeated runs never share the
        /// device-info file, the game executables or the master list kept here.
        /// </summary>
        public readonly string Temp = Path.Combine(Path.GetTempPath(), "frontend_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each device's first argument equals the PID of one plugin entry written by the
        /// constructor; the keyboard test later expects its ID to read back as "7001".
        /// </summary>
        public readonly Device Keyboard = new Device(7001, 0, 0);
        public readonly MouseDevice Mouse = new MouseDevice(7002, 0, 800);
        public readonly Device Pad = new Device(7003, 0, 0);
        /// <summary>
        /// Captured once so every merge and every last-played assertion refers to the same instant;
        /// the assertions compare it only to the second.
        /// </summary>
        public readonly DateTime Now = DateTime.UtcNow;
        /// <summary>
        /// Read during field initialization, before the constructor changes the current directory,
        /// so Dispose can put the original back.
        /// </summary>
        readonly string _oldDir = Environment.CurrentDirectory;
        /// <summary>
        /// Profile writes each device's default profile under this folder, and Dispose deletes the
        /// three Fe folders from it.
        /// </summary>
        readonly string _synapse = ResourcesManager.GetSynapseDevicesFolder();

        public FrontEndFixture()
        {
            // Must exist before DeviceInfo.xml and the Game C executable are written into it.
            Directory.CreateDirectory(Temp);
            // Has to come before anything that writes under "Data", because those paths are
            // relative and must resolve inside App.
            Environment.CurrentDirectory = App;
            // The client created below connects to this service, so it must already be running.
            GameScannerTestService.EnsureStarted();
            AnalyticsSettings.Initialize();
            string info = Path.Combine(Temp, "DeviceInfo.xml");
            // Three plugin entries share one VID and differ in PID; their home directories all
            // start with "Fe", which is how the device test picks them out of any others.
            new XElement("Devices", Plugin("FeKeyboard", 7001, "Fe Keyboard"), Plugin("FeMouse", 7002, "Fe Mouse"), Plugin("FePad", 7003, "Fe Pad")).Save(info);
            // Replaces the loaded device info with this file until Dispose reloads the default
            // one.
            DeviceInformationParser.ForceLoad(info);
            // The keyboard profile carries one Key and the mouse profile one Button, while the
            // pad's carries none; the statistics test expects keys for the keyboard but not for
            // the mouse.
            Profile("FeKeyboard", "Keyboard", new XElement("Key", new XAttribute("id", "070004")));
            Profile("FeMouse", "Mouse", new XElement("Button", new XAttribute("id", "0x01")));
            Profile("FePad", "Keypad");

            // An empty file is enough for the scanner to register it. Game C never plays a
            // session, so the data model knows it only through the scanner and through the heatmap
            // merged below.
            File.WriteAllText(Path.Combine(Temp, "Game C.exe"), "");
            new Client(AppName.Emily, "fe").RzGSC_AddDetectedGame(Path.Combine(Temp, "Game C.exe"));

            // Keyboard and mouse are connected while both sessions run; the pad is not.
            DeviceEnumerator.Devices.AddRange(new Device[] { Keyboard, Mouse });
            // One manager records both sessions, so their statistics accumulate in the same
            // per-device folders.
            AnalyticsDataManager start = new AnalyticsDataManager();
            // Game A gets 3 clicks and Game B gets 2, which the statistics test expects as 3, 2
            // and an all-games total of 5.
            Session(start, "Game A", 3);
            // Because of this pause, Game B's last update is strictly later than Game A's, which
            // is why start-up lists Game B first.
            Thread.Sleep(1100); // last update is kept to the second
            Session(start, "Game B", 2);
            // After the sessions the mouse is disconnected and the pad connected, so the mouse is
            // known only from its statistics folder and the pad only from the connected list; the
            // device test expects connected states true, false, true.
            DeviceEnumerator.Devices.Remove(Mouse);
            DeviceEnumerator.Devices.Add(Pad);

            DataHistoryManager history = new DataHistoryManager();
            // A single non-zero cell gives each grid some content; the cell values themselves are
            // never asserted.
            uint[,] grid = new uint[1920, 1080];
            grid[5, 6] = 7;
            // These cache files are the inputs that the merges below read by game name.
            Grid(Path.Combine("Data", "Cache", "Mousemaps", "Game A.dat"), grid);
            Grid(Path.Combine("Data", "Cache", "Mousemaps", "Game B.dat"), grid);
            Grid(Path.Combine("Data", "Cache", "Heatmaps", "FeMouse", "0", "0", "Game C.dat"), grid);
            Grid(Path.Combine("Data", "Cache", "Heatmaps", "FeMouse", "0", "0", "Game B.dat"), grid);
            // Game A's 1.5 hours and Game B's 0.5 hours add up to the 2.0 expected for All Games.
            // Game B is stamped an hour earlier, so the all-games last-played time equals Now.
            history.MergeMouseMove("Game A", "Game A", 1.5, Now);
            history.MergeMouseMove("Game B", "Game B", 0.5, Now.AddHours(-1));
            // The mouse's heatmaps get 2 hours for Game C and 0.5 for Game B, for an all-games
            // total of 2.5.
            history.MergeHeatMap(Path.Combine("FeMouse", "0", "0"), "Game C", "Game C", Now, 2);
            history.MergeHeatMap(Path.Combine("FeMouse", "0", "0"), "Game B", "Game B", Now.AddHours(-1), 0.5);
            // Runs only where the folder separator is not a backslash.
            if (Path.DirectorySeparatorChar != '\\')
            {
                // 001 names a device's heatmap log with Windows' separators (FileDefinitions.MAPDATAPATHFORMAT_DEVICES): 006's logs under that name here
                foreach (string game in new[] { "Game C", "Game B" })
                {
                    // The target name holds literal backslashes, so on this system it is a single
                    // file directly under Heatmaps, named the way the data model looks it up.
                    File.Copy(Path.Combine(DataFolderManager.GetLocalFolder(), "Heatmaps", "FeMouse", "0", "0", game + ".xml"), Path.Combine(DataFolderManager.GetLocalFolder(), "Heatmaps", "FeMouse\\0\\0\\" + game + ".xml"));
                }
            }
        }

        /// <summary>
        /// Clicks made between GameStarted and GameStopped are counted for that game on the pressed
        /// mouse.
        /// </summary>
        void Session(AnalyticsDataManager start, string game, int clicks)
        {
            start.GameStarted(game, null);
            for (int i = 0; i < clicks; i++)
            {
                Mouse.PressButton(1);
            }
            start.GameStopped(game, null);
        }

        /// <summary>
        /// Each entry gives a home directory, PID, VID and display name in the element shape
        /// DeviceInformationParser reads.
        /// </summary>
        static XElement Plugin(string home, int pid, string name)
        {
            return new XElement("PluginDevice", new XElement("HomeDirectory", home), new XElement("PID", pid), new XElement("VID", 5426), new XElement("Name", name));
        }

        /// <summary>
        /// Writes Profiles/Default.xml with the device type and any items given, creating the
        /// folders first.
        /// </summary>
        void Profile(string home, string type, params XElement[] items)
        {
            Directory.CreateDirectory(Path.Combine(_synapse, home, "Profiles"));
            new XElement("Profile", new XElement("DeviceType", type), items).Save(Path.Combine(_synapse, home, "Profiles", "Default.xml"));
        }

        /// <summary>
        /// Serializes the whole two-dimensional array with BinaryFormatter after creating the
        /// target folder; an existing file is overwritten by File.Create.
        /// </summary>
        static void Grid(string path, uint[,] grid)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = File.Create(path))
            {
                new BinaryFormatter().Serialize(fs, grid);
            }
        }

        /// <summary>
        /// A data model started as the ZenmeMex app starts it
        /// </summary>
        public FrontEndManager Start()
        {
            // Every call builds a new manager that re-reads the files in their current state, so
            // earlier tests' changes to shared folders are visible to later ones.
            FrontEndManager fem = new FrontEndManager();
            fem.Initialize();
            fem.Load();
            return fem;
        }

        public void Dispose()
        {
            // Dispose also deletes the Resources map folders, where the data model writes its
            // cache pictures, and the FeKeyboard resources folder, where the layout tests write
            // their XML.
            Environment.CurrentDirectory = _oldDir;
            DeviceEnumerator.Devices.Clear();
            DeviceInformationParser.ForceLoad(ResourcesManager.GetAvailableDeviceInfoFile());
            foreach (string dir in new[] { Temp, Path.Combine(App, "Data"), Path.Combine(App, "Resources", "Heatmaps"), Path.Combine(App, "Resources", "Mousemaps"),
                Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), "FeKeyboard"), Path.Combine(_synapse, "FeKeyboard"), Path.Combine(_synapse, "FeMouse"), Path.Combine(_synapse, "FePad") })
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }

    public class FrontEndTests : IClassFixture<FrontEndFixture>
    {
        readonly FrontEndFixture _f;
        /// <summary>
        /// The start-up test checks this with Assert.Same, so it relies on GetGameItemForAllGames
        /// handing back the same instance the manager appends to its list.
        /// </summary>
        static readonly GameItem AllGames = GameItem.GetGameItemForAllGames();

        public FrontEndTests(FrontEndFixture f)
        {
            _f = f;
        }

        /// <summary>
        /// Single throws when the name is missing or listed twice, so a duplicated game fails the
        /// calling test.
        /// </summary>
        static GameItem Game(FrontEndManager fem, string name)
        {
            return fem.ActiveGameList.Single(g => g.DisplayName == name);
        }

        static DeviceDescriptor Device(FrontEndManager fem, string home)
        {
            return fem.Devices.Single(d => d.HomeDirectory == home);
        }

        /// <summary>
        /// FileDefinitions.MAPDATAPATHFORMAT_* put Windows' folder separator into heatmap paths
        /// </summary>
        static string OnThisSystem(string path)
        {
            // For example, "Heatmaps\FeMouse\0\0\Game C_today.dat" becomes a path with slashes on
            // Linux and is left unchanged on Windows.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        [Fact]
        public void StartUpListsTheGamesLatestPlayedFirstAndReloadsWithoutDoubling()
        {
            FrontEndManager fem = _f.Start();

            // The filter leaves out other games, such as Game C from the scanner, and checks only
            // the relative order that the last-update times produce.
            Assert.Equal(new[] { "Game B", "Game A" }, fem.ActiveGameList.Where(g => g.DisplayName == "Game A" || g.DisplayName == "Game B").Select(g => g.DisplayName));
            Assert.Same(AllGames, fem.ActiveGameList.Last());
            Assert.Equal("Game B", fem.GetLatestUpdatedGame().DisplayName);
            fem.LoadAllGamesMousemapXML();
            // 2.0 is Game A's 1.5 hours plus Game B's 0.5 hours.
            Assert.Equal(2.0, fem.GetHoursPlayedMouseMap(AllGames, HistoryTypes.Today));

            // Loading again must replace the data rather than add to it; doubling would give 4.0
            // here.
            fem.LoadGameData();
            fem.LoadDisplayData();
            fem.LoadAllGamesMousemapXML();
            Assert.Equal(2.0, fem.GetHoursPlayedMouseMap(AllGames, HistoryTypes.Today));
            // Loading creates the heatmap cache folder under Resources.
            Assert.True(Directory.Exists(Path.Combine(_f.App, "Resources", "Heatmaps", "Cache")));
        }

        [Fact]
        public void GamesAreAddedRescannedAndDeletedThroughTheGameScanner()
        {
            FrontEndManager fem = _f.Start();
            // A second connection to the same service, used here to inspect the lists the data
            // model changes.
            Client gss = new Client();
            // Switches this client to the data model's user, so it sees the same user game list
            // that fem edits.
            gss.RzGSC_ConfigSetUniqueUserID(default(AppName), AnalyticsSettings.GetSID()); // the user the data model is
            string exe = Path.Combine(_f.Temp, "Game D.exe");
            File.WriteAllText(exe, "");
            // The client looks for the master list under ProgramData, which is redirected to Temp
            // just below.
            string master = Path.Combine(_f.Temp, "Ixtelin", "GameScanner", "MasterGameList.xml"); // the client names %ProgramData%'s
            Directory.CreateDirectory(Path.GetDirectoryName(master));
            File.WriteAllBytes(master, SerializeObject2Bytes(typeof(List<GameSignature>),
                new List<GameSignature> { new GameSignature { DisplayName = "Game D", GameID = "d", EntryGUID = Guid.NewGuid(), LaunchExe = exe } }));
            string programData = Environment.GetEnvironmentVariable("ProgramData");
            // ProgramData is redirected only for the Config call and then restored. An assertion
            // failure here would leave it redirected, since there is no finally.
            Environment.SetEnvironmentVariable("ProgramData", _f.Temp);
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, gss.RzGSC_Config(""));
            Environment.SetEnvironmentVariable("ProgramData", programData);

            // The executable does not exist, yet the game is still added and named after the file
            // name.
            GameItem added = fem.AddGame(Path.Combine(_f.Temp, "Game E.exe"));
            Assert.Equal("Game E.exe", added.DisplayName);
            Assert.Same(added, fem.GetGameItem(added.GameId));
            // A newly added game gets a heatmap opacity of 0.7.
            Assert.Equal(0.7, fem.GetGameSettings(added.GameId).HeatmapOpacity);
            // The rescan picks up Game D from the configured master list, and the two loads
            // rebuild ActiveGameList so it appears there.
            fem.GssRescan();
            fem.LoadGameData();
            fem.LoadDisplayData();
            Assert.Contains(fem.ActiveGameList, g => g.DisplayName == "Game D");
            GameItem user = Game(fem, "Game E.exe");
            Assert.Contains(gss.RzGSC_GetUserGameList(), s => s.DisplayName == "Game E.exe");

            // Synapse is told through its native ZenmeMex.IPC.dll: the host is not on this machine
            Assert.Contains("ZenmeMex.IPC.dll", Assert.Throws<DllNotFoundException>(() => fem.DeleteGame(user.GameId)).Message);
            Assert.Throws<DllNotFoundException>(() => fem.DeleteGame(Game(fem, "Game D").GameId)); // a game of the local list
            Assert.DoesNotContain(gss.RzGSC_GetUserGameList(), s => s.DisplayName == "Game E.exe");
            Assert.DoesNotContain(gss.RzGSC_GetLocalGameList(), s => s.DisplayName == "Game D");
            // An identifier matching no game returns false instead of throwing.
            Assert.False(fem.DeleteGame(new GameIdentifier("no such game", Guid.NewGuid())));
        }

        [Fact]
        public void DevicesComeFromTheStatsFoldersAndTheConnectedDevices()
        {
            FrontEndManager fem = _f.Start();

            // The Fe devices come back in keyboard, mouse, pad order, merged from the statistics
            // folders and the connected list.
            Assert.Equal(new[] { "FeKeyboard", "FeMouse", "FePad" }, fem.Devices.Select(d => d.HomeDirectory).Where(h => h.StartsWith("Fe")));
            Assert.Equal(new[] { true, false, true }, new[] { "FeKeyboard", "FeMouse", "FePad" }.Select(h => Device(fem, h).IsConnected));
            DeviceDescriptor keyboard = Device(fem, "FeKeyboard");
            // ID, edition and layout come from the connected keyboard as strings, the name from
            // its home directory, and the type from its profile.
            Assert.Equal(new object[] { "7001", "0", "0", "FeKeyboard", RzDeviceType.Keyboard }, new object[] { keyboard.ID, keyboard.EditionID, keyboard.KeyboardLayout, keyboard.Name, keyboard.DeviceType });
            Assert.Equal(RzDeviceType.Keypad, Device(fem, "FePad").DeviceType);
            // The layout file name joins ID, edition and layout as in "7001_0_0_layout.xml" under
            // the device's xml/Layouts folder.
            Assert.Equal(Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), "FeKeyboard", "xml", "Layouts", "7001_0_0_layout.xml"), keyboard.LayoutXMLPath.imgPath);
        }

        [Fact]
        public void StatisticsArePerGameAndPeriodWithAnAllGamesTotal()
        {
            // A truncated XML file in the mouse's statistics folder checks that start-up survives
            // a malformed file; finally removes it so no other test reads it.
            string broken = Path.Combine(DataFolderManager.GetLocalFolder(), "Stats", "FeMouse", "0", "0", "Broken.xml");
            File.WriteAllText(broken, "<Application><Today>");
            try
            {
                FrontEndManager fem = _f.Start();

                StatisticsItem mouse = fem.GetStatistics(Device(fem, "FeMouse"));
                Assert.True(mouse.HasGame("Game A"));
                Assert.False(mouse.HasKeys());
                Assert.True(fem.GetStatistics(Device(fem, "FeKeyboard")).HasKeys());
                // The three clicks of Game A's session, recorded for the Today period.
                Assert.Equal(3, mouse.GetStatistics("Game A").Stats.StatsHistory[HistoryTypes.Today].Clicks);
                Assert.Equal(2, mouse.GetStatistics("Game B").Stats.StatsHistory[HistoryTypes.AllTime].Clicks);
                // "ALL GAMES" sums the games: 3 clicks for Game A plus 2 for Game B gives 5.
                StatsData total = mouse.GetStatistics("ALL GAMES").Stats.StatsHistory[HistoryTypes.Today];
                Assert.Equal(5, total.Clicks);
                // The all-games totals have no LastSession period.
                Assert.DoesNotContain(HistoryTypes.LastSession, StatisticsItem.SUPPORTEDHISTORY_ALLGAMES);
                // The pad has no statistics folder, so no statistics item exists for it.
                Assert.Null(fem.GetStatistics(Device(fem, "FePad")));
            }
            finally
            {
                File.Delete(broken);
            }
        }

        [Fact]
        public void MapsHaveTheirFilesCachePathsHoursAndLastPlayed()
        {
            FrontEndManager fem = _f.Start();
            string local = DataFolderManager.GetLocalFolder();
            string cache = Path.Combine(_f.App, "Resources", "Mousemaps", "Cache");

            fem.LoadAllGamesMousemapXML();
            // Data files are named "<game>_<period>.dat" under the local Mousemaps folder.
            Assert.Equal(Path.Combine(local, "Mousemaps", "Game A_today.dat"), fem.GetMouseMap(Game(fem, "Game A"), HistoryTypes.Today).DataFilePath);
            // Every supported history period of Game A has its data file on disk after loading.
            Assert.All(MapDeviceBase<MapData>.SUPPORTEDHISTORY, h => Assert.True(File.Exists(fem.GetMouseMap(Game(fem, "Game A"), h).DataFilePath)));
            // Cache pictures use "<game>_<short period>.png" under Resources/Mousemaps/Cache, for
            // example "week" for ThisWeek.
            Assert.Equal(Path.Combine(cache, "Game A_week.png"), fem.GetMouseMap(Game(fem, "Game A"), HistoryTypes.ThisWeek).CachePath);
            Assert.Equal(Path.Combine(cache, "All Games_lastsession.png"), fem.AllGamesMouseMapCachePath_LastSession);
            // Yesterday is not a supported mouse-map period, so no map is returned for it.
            Assert.Null(fem.GetMouseMap(Game(fem, "Game A"), HistoryTypes.Yesterday));
            // 1.5 and 0.5 hours from the merges, and their sum of 2.0 for All Games.
            Assert.Equal(new[] { 1.5, 0.5, 2.0 }, new[] { Game(fem, "Game A"), Game(fem, "Game B"), AllGames }.Select(g => fem.GetHoursPlayedMouseMap(g, HistoryTypes.ThisWeek)));
            // Formatting to seconds drops the fractional seconds that the stored time loses.
            Assert.Equal(_f.Now.ToString("yyyy-MM-dd HH:mm:ss"), fem.GetLastPlayedMouseMap(AllGames).ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.Equal(_f.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"), fem.GetLastPlayedMouseMap(Game(fem, "Game B")).ToString("yyyy-MM-dd HH:mm:ss"));

            // Game C has only a heatmap, logged in its mouse's folder
            DeviceDescriptor mouse = Device(fem, "FeMouse");
            MapDataHeatmap heat = fem.GetHeatmap(Game(fem, "Game C"), mouse, HistoryTypes.Today);
            // The data model builds heatmap paths with backslashes, so OnThisSystem converts them
            // before comparing with Path.Combine.
            Assert.Equal(Path.Combine(local, "Heatmaps", "FeMouse", "0", "0", "Game C_today.dat"), OnThisSystem(heat.DataFilePath));
            Assert.True(File.Exists(OnThisSystem(fem.GetHeatmap(Game(fem, "Game C"), mouse, HistoryTypes.AllTime).DataFilePath)));
            fem.LoadAllGamesHeatmapXML();
            // 2.0 hours for Game C and 0.5 for Game B, giving 2.5 for All Games on this mouse.
            Assert.Equal(new[] { 2.0, 0.5, 2.5 }, new[] { Game(fem, "Game C"), Game(fem, "Game B"), AllGames }.Select(g => fem.GetHoursPlayedHeatmap(g, mouse, HistoryTypes.AllTime)));
            Assert.Equal(_f.Now.ToString("yyyy-MM-dd HH:mm:ss"), fem.GetLastPlayedHeatmap(AllGames, mouse).ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.Equal(_f.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"), fem.GetLastPlayedHeatmap(Game(fem, "Game B"), mouse).ToString("yyyy-MM-dd HH:mm:ss"));
            // The all-devices cache picture is named "alldevices_1_0_<game>_<period>.png" under
            // Resources/Heatmaps/Cache.
            Assert.Equal(Path.Combine(_f.App, "Resources", "Heatmaps", "Cache", "alldevices_1_0_Game C_today.png"), fem.GetAllDevicesHeatmapCachePath(Game(fem, "Game C"), HistoryTypes.Today));
        }

        [Fact]
        public void KeyboardLayoutGivesTheKeyRectangles()
        {
            FrontEndManager fem = _f.Start();
            DeviceDescriptor keyboard = Device(fem, "FeKeyboard");
            // Written under the resources devices folder that Dispose deletes.
            string xml = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), "FeKeyboard", "xml");
            Directory.CreateDirectory(Path.Combine(xml, "Layouts"));
            // The properties file gives each DKM id a name, and GetDKMLocation finds the layout
            // key by that name.
            new XElement("Properties", new XElement("KEYLIST",
                new XElement("DKM", new XAttribute("id", "0x05"), new XAttribute("name", "SB1")),
                new XElement("DKM", new XAttribute("id", "0x01"), new XAttribute("name", "M1")))).Save(Path.Combine(xml, "7001_prop.xml"));
            // The bitmap tree places "keys" at (10,20) and "blade" at (100,260) inside "body".
            // Keys are looked up in the list whose windowid names their bitmap.
            new XElement("LAYOUT",
                new XElement("BITMAPLIST", Bitmap("body", null, 0, 0), Bitmap("keys", "body", 10, 20), Bitmap("blade", "body", 100, 260)),
                new XElement("KBDKEYLIST", new XAttribute("windowid", "keys"),
                    new XElement("KBDKEY", new XAttribute("name", "KEY_A"), new XAttribute("kbddefid", "A"), Rect(5, 6, 30, 31)),
                    new XElement("KBDKEY", new XAttribute("name", "M1"), new XAttribute("kbddefid", "M1"), new XElement("POINT", new XAttribute("x", 1), new XAttribute("y", 2)))),
                new XElement("DKMKEYLIST", new XAttribute("windowid", "blade"),
                    new XElement("KBDKEY", new XAttribute("name", "SB1"), new XAttribute("kbddefid", "SB1"), Rect(1, 2, 10, 11)))).Save(keyboard.LayoutXMLPath.imgPath);

            LayoutParser layout = new LayoutParser();
            Assert.True(layout.Load("FeKeyboard", keyboard));
            keyProperties key = null;
            Assert.True(layout.GetKeyLocation(new Key { Keystring = "070004" }, ref key));
            // KEY_A's left and top (5,6) plus the offset of "keys" (10,20) give (15,26); its right
            // and bottom values, 30 and 31, become the width and height unchanged.
            Assert.Equal(new System.Drawing.Rectangle(15, 26, 30, 31), key.Rct);
            Assert.True(layout.GetDKMLocation(new DKM { Keystring = "0x05" }, ref key));
            // Id 0x05 is named SB1, so the key is found in the blade list: (1,2) plus (100,260)
            // gives (101,262), with width 10 and height 11.
            Assert.Equal(new System.Drawing.Rectangle(101, 262, 10, 11), key.Rct);
            Assert.True(layout.GetDKMLocation(new DKM { Keystring = "0x01" }, ref key));
            // M1 is given as a POINT rather than a RECT, so its location arrives in PointsList.
            Assert.Equal(new System.Drawing.Point(1, 2), Assert.Single(key.PointsList));
            // A key string absent from the layout returns false.
            Assert.False(layout.GetKeyLocation(new Key { Keystring = "07FFFF" }, ref key));
            // The child keyboard bitmap is the one that KBDKEYLIST's windowid names.
            Assert.Equal("keys", layout.GetChildKeyboardBitmap().Name);
            // Load returns false for a home directory with no layout files.
            Assert.False(new LayoutParser().Load("NoSuchDevice", keyboard));
        }

        static XElement Bitmap(string name, string window, int left, int top)
        {
            // A root bitmap has no windowid, while a child names the bitmap it sits in.
            XElement bitmap = new XElement("BITMAP", new XAttribute("name", name), new XElement("SPNGN", name + ".png"), Rect(left, top, 50, 50));
            if (window != null)
            {
                bitmap.Add(new XAttribute("windowid", window));
            }
            return bitmap;
        }

        static XElement Rect(int left, int top, int right, int bottom)
        {
            return new XElement("RECT", new XAttribute("left", left), new XAttribute("top", top), new XAttribute("right", right), new XAttribute("bottom", bottom));
        }

        [Fact]
        public void LayoutListNamesTheLayoutFileOfEachKeyboardLayout()
        {
            // The descriptor is built directly without Start; only its ID and edition name the
            // layouts file.
            DeviceDescriptor keyboard = new DeviceDescriptor { ID = "7001", EditionID = "0" };
            string xml = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), "FeKeyboard", "xml");
            Directory.CreateDirectory(xml);
            // The file is named "<ID>_<edition>_Layouts.xml" and maps each layout enum name to its
            // layout file.
            new XElement("LAYOUTS",
                new XElement("KBLAYOUT", new XAttribute("name", "KBLAYOUTITEM_UK"), new XAttribute("kbdlayout", "6"), new XAttribute("kbditems", "7001_0_6_layout.xml")),
                new XElement("KBLAYOUT", new XAttribute("name", "KEYBOARDLAYOUT_MAC_GERMAN"), new XAttribute("kbdlayout", "131"), new XAttribute("kbditems", "7001_0_131_layout.xml")))
                .Save(Path.Combine(xml, "7001_0_Layouts.xml"));

            LayoutListParser list = new LayoutListParser();
            Assert.True(list.Load("FeKeyboard", keyboard));
            Assert.Equal("7001_0_6_layout.xml", list.GetLayoutXML(KEYBOARDLAYOUT.KBLAYOUTITEM_UK));
            Assert.Equal("7001_0_131_layout.xml", list.GetLayoutXML(KEYBOARDLAYOUT.KEYBOARDLAYOUT_MAC_GERMAN));
            // A layout missing from the list gives an empty string, not null.
            Assert.Equal("", list.GetLayoutXML(KEYBOARDLAYOUT.KBLAYOUTITEM_US));
            Assert.False(list.Load("NoSuchDevice", keyboard));
        }

        [Fact]
        public void UnitsFollowTheSettingOrTheRegion()
        {
            FrontEndManager fem = _f.Start();
            Assert.Equal(MeasurementSystemType.Unknown, fem.MeasurementType); // no registry here
            Assert.Equal(RegionInfo.CurrentRegion.IsMetric, fem.IsMetric);
            int changes = 0;
            // Counts every change notification from here on.
            fem.OnSystemOfUnitsChange += (s, e) => changes++;

            // Setting Imperial again raises no event, so only the change from Unknown to Imperial
            // and the change from Imperial to Metric are counted, for 2.
            fem.MeasurementType = MeasurementSystemType.Imperial;
            Assert.False(fem.IsMetric);
            fem.MeasurementType = MeasurementSystemType.Imperial;
            fem.MeasurementType = MeasurementSystemType.Metric;
            Assert.True(fem.IsMetric);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void UserAndOfflineFolderAreThoseOfTheSignedInUser()
        {
            FrontEndManager fem = _f.Start();
            Assert.Equal(Path.Combine(DataFolderManager.GetOfflineFolder(), "All"), fem.GetOfflineUserFolder()); // no user code: "All"
            // With no signed-in user the nickname is "<unknown>".
            Assert.Equal("<unknown>", fem.User.NickName);
            // Start creates the game-settings folder if it is missing.
            Assert.True(Directory.Exists(UserManager.GetGameSettingsFolder()));
        }
    }
}
