/*
 * Drives the game-scanner client over its pipe to a running test service. One client registered as
 * "tester" is shared through a static field across every test, and each test adds its own games
 * under fresh GUIDs so list contents do not clash. Helpers add user games, build the GameInfo that
 * per-game attribute calls take, and write a master list with ProgramData redirected just for
 * Config. WaitFor subscribes to a notification, runs an action and waits for a matching sender.
 * The tests cover per-user lists, scanning, update checks, local and user lists, per-game
 * attributes, launching processes, running-game events, utility calls, and a stopped service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Ixtelin.GameScannerCommon;
using Xunit;
using static Ixtelin.GameScannerCommon.Common;
using Client = Ixtelin.GameScannerClient.GameScannerClient;

namespace Program.Tests.GameScannerClient
{
    /// <summary>
    /// GameScannerClient (007) as 001 creates it, over the real pipe to the stand-in Game Scanner Service.
    /// </summary>
    public class GameScannerClientTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the static field keeps a single
        /// connection for all of them.
        /// </summary>
        private static Client s_client;
        private readonly Client m_client;

        public GameScannerClientTests()
        {
            // The service has to be up before the first client connects; the call also brings it
            // back after the service-stopping test.
            GameScannerTestService.EnsureStarted();
            if (s_client == null)
                s_client = new Client(AppName.Emily, "tester");
            m_client = s_client;
        }

        private static string TempDir()
        {
            // Each folder sits under the service's folder with a GUID name, so tests never share
            // files.
            string dir = Path.Combine(GameScannerTestService.Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A game added to the user list, as 001's GameManager adds one
        /// </summary>
        private GameSignature UserGame(Client client = null, GameSignature.OverlayDefaultSetting overlayDefault = GameSignature.OverlayDefaultSetting.TRUE)
        {
            // GameID, display name and LaunchExe are all derived from the fresh GUID. No file
            // exists at LaunchExe, which is fine for list and attribute calls.
            GameSignature sig = new GameSignature();
            sig.EntryGUID = Guid.NewGuid();
            sig.GameID = "id-" + sig.EntryGUID.ToString("N");
            sig.DisplayName = "Game " + sig.GameID;
            sig.LaunchExe = "/opt/games/" + sig.GameID;
            sig.DetectingMethod = GameSignature.DetectMethod.MANUAL;
            sig.OverlayDefault = overlayDefault;
            // Null selects the shared client, and the add must succeed before the signature is
            // returned.
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, (client ?? m_client).RzGSC_AddGame2UserGameList(sig));
            return sig;
        }

        private static GameInfo Info(GameSignature sig)
        {
            // Copies the four identifying fields that attribute setters and getters use to find
            // the game.
            return new GameInfo { INFO_DisplayName = sig.DisplayName, INFO_EntryGUID = sig.EntryGUID, INFO_GameID = sig.GameID, INFO_LaunchExe = sig.LaunchExe };
        }

        /// <summary>
        /// Notifications carry their payload as the sender, so the handler casts it and keeps the
        /// first match. Subscribing before act means a fast event is not missed, and the 10-second
        /// wait fails the test if none arrives.
        /// </summary>
        private static T WaitFor<T>(Action<EventHandler> subscribe, Action<EventHandler> unsubscribe, Func<T, bool> match, Action act)
        {
            T result = default(T);
            ManualResetEventSlim done = new ManualResetEventSlim();
            EventHandler handler = (s, e) => { if (s is T && match((T)s)) { result = (T)s; done.Set(); } };
            subscribe(handler);
            try
            {
                act();
                Assert.True(done.Wait(10000), "event not received");
            }
            finally
            {
                // Unsubscribed in finally, so a handler from a failed wait cannot fire during
                // later tests.
                unsubscribe(handler);
            }
            return result;
        }

        /// <summary>
        /// Writes the master game list where RzGSC_Config points the service (%ProgramData%\Ixtelin\GameScanner)
        /// </summary>
        private string ConfigWithMasterList(List<GameSignature> games, DateTime fileTime)
        {
            // The folder stands in for ProgramData, and the list must sit under
            // Ixtelin/GameScanner inside it.
            string programData = TempDir();
            string file = Path.Combine(programData, "Ixtelin", "GameScanner", "MasterGameList.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, SerializeObject2Bytes(typeof(List<GameSignature>), games));
            // The last-write time is what the master list version is read from, as the update test
            // checks.
            File.SetLastWriteTimeUtc(file, fileTime);
            string before = Environment.GetEnvironmentVariable("ProgramData");
            Environment.SetEnvironmentVariable("ProgramData", programData);
            try
            {
                // The argument is not used for the path; the service takes the location from
                // ProgramData.
                Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_Config("ignored"));
            }
            finally
            {
                // Restored even when Config fails, so other tests see the real ProgramData.
                Environment.SetEnvironmentVariable("ProgramData", before);
            }
            return file;
        }

        private static GameSignature MasterGame(string exe)
        {
            Guid guid = Guid.NewGuid();
            // The executable need not exist, and the display name is its file name with extension.
            return new GameSignature { EntryGUID = guid, GameID = "mgl-" + guid.ToString("N"), DisplayName = Path.GetFileName(exe), LaunchExe = exe };
        }

        [Fact]
        public void ConnectAndRegisterUser_KeepsOneUserGameListPerUser()
        {
            Client other = new Client(AppName.Emily, "other-user");
            // Added through the other user's client, so it lands only in that user's list.
            GameSignature sig = UserGame(other);

            Assert.Contains(other.RzGSC_GetUserGameList(), s => s.EntryGUID == sig.EntryGUID);
            Assert.DoesNotContain(m_client.RzGSC_GetUserGameList(), s => s.EntryGUID == sig.EntryGUID);
            // Switching the shared client to another user shows that user's list.
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_ConfigSetUniqueUserID(AppName.Emily, "other-user"));
            Assert.Contains(m_client.RzGSC_GetUserGameList(), s => s.EntryGUID == sig.EntryGUID);
            // Switching back is needed because every later test uses the shared client as
            // "tester".
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_ConfigSetUniqueUserID(AppName.Emily, "tester"));

            // the second client of the process checks the service each second too
            ManualResetEventSlim beat = new ManualResetEventSlim();
            // The second client raises its own heartbeat, which should arrive within the 5-second
            // wait.
            other.RGSSC_HeartBeat += (s, e) => beat.Set();
            Assert.True(beat.Wait(5000));
        }

        [Fact]
        public void ConfigAndScan_ScanFinishedEventBringsTheGamesOfTheMasterListFoundOnThisMachine()
        {
            string exe = Path.Combine(TempDir(), "present.exe");
            File.WriteAllText(exe, "");
            GameSignature present = MasterGame(exe);
            GameSignature missing = MasterGame("/nonexistent/missing.exe");
            // Both games are in the master list, but only one executable exists on disk.
            ConfigWithMasterList(new List<GameSignature> { present, missing }, DateTime.UtcNow);

            List<GameSignature> found = WaitFor<List<GameSignature>>(h => m_client.RGSSC_ScanFinishNotification += h,
                h => m_client.RGSSC_ScanFinishNotification -= h, l => true,
                () => Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_StartScan()));

            // The scan reports only the game whose executable exists, and also puts it in the
            // local list.
            Assert.Contains(found, s => s.EntryGUID == present.EntryGUID && s.LaunchExe == exe);
            Assert.DoesNotContain(found, s => s.EntryGUID == missing.EntryGUID);
            Assert.Contains(m_client.RzGSC_GetLocalGameList(), s => s.EntryGUID == present.EntryGUID);
        }

        [Fact]
        public void UpdateOnOff_ReportsTheCheckAndTheMasterListVersion()
        {
            // The version string expected below follows from this last-write time.
            ConfigWithMasterList(new List<GameSignature>(), new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc));

            int result = WaitFor<int>(h => m_client.RGSSC_UpdateCheckingCompleteNotification += h,
                h => m_client.RGSSC_UpdateCheckingCompleteNotification -= h, r => true,
                () => Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_EnableUpdate(60)));

            // The check's result code arrives as the notification's sender.
            Assert.Equal((int)GameScannerErrorCode.GS_SUCCESS, result);
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_DisableUpdate());
            Assert.Equal("2024.5.6.070809", m_client.RzGSC_GetMasterGameListVersion());
        }

        [Fact]
        public void LocalGameList_AddDetectedRemoveSaveLoadClear()
        {
            string exe = Path.Combine(TempDir(), "mygame.exe");
            File.WriteAllText(exe, "");
            // Waits for the local-list update that includes this executable rather than any
            // earlier update.
            List<GameSignature> updated = WaitFor<List<GameSignature>>(h => m_client.RGSSC_LocalGameListUpdatedNotification += h,
                h => m_client.RGSSC_LocalGameListUpdatedNotification -= h, l => l.Any(s => s.LaunchExe == exe),
                () => Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_AddDetectedGame(exe)));
            GameSignature sig = m_client.RzGSC_GetLocalGameList().Single(s => s.LaunchExe == exe);
            // Display and process names are the file name without ".exe", here "mygame".
            Assert.Equal("mygame", sig.DisplayName);
            Assert.Equal("mygame", sig.ProcessName);

            string saved = Path.Combine(TempDir(), "saved.xml");
            // Saved before removal, so the load below can restore the game.
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SaveLocalGameList(saved));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_RemoveGameInLocalGamelist(sig));
            Assert.DoesNotContain(m_client.RzGSC_GetLocalGameList(), s => s.EntryGUID == sig.EntryGUID);
            Assert.Contains(m_client.RzGSC_LoadLocalGameList(saved), s => s.EntryGUID == sig.EntryGUID);
            Assert.Contains(m_client.RzGSC_GetLocalGameList(), s => s.EntryGUID == sig.EntryGUID);
            // Clearing empties the shared client's local list for any test that runs afterwards.
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_ClearLocalGameList());
            Assert.Empty(m_client.RzGSC_GetLocalGameList());
        }

        [Fact]
        public void UserGameList_AddSteamUrlRemoveClear()
        {
            GameSignature sig = UserGame();
            string url = Path.Combine(TempDir(), "Portal 2.url");
            // A shortcut file with a URL= line; the name comes from the file name without ".url".
            File.WriteAllText(url, "[InternetShortcut]\nURL=steam://rungameid/620\n");

            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.AddSteamUrlToUserGameList(url));
            List<GameSignature> list = m_client.RzGSC_GetUserGameList();
            Assert.Contains(list, s => s.EntryGUID == sig.EntryGUID && s.DetectingMethod == GameSignature.DetectMethod.MANUAL);
            Assert.Contains(list, s => s.DisplayName == "Portal 2" && s.LaunchUrl == "steam://rungameid/620");

            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_RemoveGameInUserGameList(sig));
            // Removing the same game twice reports the item as not found.
            Assert.Equal(GameScannerErrorCode.GS_USER_LIST_ITEM_NOT_FOUND, m_client.RzGSC_RemoveGameInUserGameList(sig));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_ClearUserGameList());
            Assert.Empty(m_client.RzGSC_GetUserGameList());
        }

        [Fact]
        public void MergeOldListFiles_AddsTheirGames()
        {
            GameSignature oldUserGame = MasterGame("/old/user.exe");
            GameSignature oldLocalGame = MasterGame("/old/local.exe");
            string ugl = Path.Combine(TempDir(), "user_game_list.xml");
            string gsl = Path.Combine(TempDir(), "local_game_list.xml");
            File.WriteAllBytes(ugl, SerializeObject2Bytes(typeof(List<GameSignature>), new List<GameSignature> { oldUserGame }));
            File.WriteAllBytes(gsl, SerializeObject2Bytes(typeof(List<GameSignature>), new List<GameSignature> { oldLocalGame }));

            // With true the merged file is deleted afterwards, and with false it is kept, as the
            // last two assertions show.
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_UtilMergeUGL(ugl, true));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_UtilMergeGSL(gsl, false));

            Assert.Contains(m_client.RzGSC_GetUserGameList(), s => s.EntryGUID == oldUserGame.EntryGUID);
            Assert.Contains(m_client.RzGSC_GetLocalGameList(), s => s.EntryGUID == oldLocalGame.EntryGUID);
            Assert.False(File.Exists(ugl));
            Assert.True(File.Exists(gsl));
        }

        [Fact]
        public void GetGameSignature_ByGuidAndById()
        {
            GameSignature sig = UserGame();
            // A signature can be looked up by EntryGUID or by GameID.
            Assert.Equal(sig.DisplayName, m_client.RzGSC_GetGameSignature(sig.EntryGUID).DisplayName);
            Assert.Equal(sig.EntryGUID, m_client.RzGSC_GetGameSignature(sig.GameID).EntryGUID);
        }

        [Fact]
        public void Alias_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_Alias(game, "My Alias"));
            Assert.Equal("My Alias", m_client.RzGSC_GET_Alias(game));
        }

        [Fact]
        public void Favorite_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            // A newly added game starts as not favorite.
            Assert.Equal(GameAttributeState.FALSE, m_client.RzGSC_GET_FavoriteState(game));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_FavoriteState(game, true));
            Assert.Equal(GameAttributeState.TRUE, m_client.RzGSC_GET_FavoriteState(game));
        }

        [Fact]
        public void Hidden_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_HiddenState(game, true));
            Assert.Equal(GameAttributeState.TRUE, m_client.RzGSC_GET_HiddenState(game));
        }

        [Fact]
        public void Overlay_SetThenGet_AndDefaultOption()
        {
            // The signature's overlay default is FALSE, and the support option still reports FALSE
            // after the overlay state is set to true.
            GameSignature sig = UserGame(null, GameSignature.OverlayDefaultSetting.FALSE);
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_OverlayState(Info(sig), true));
            Assert.Equal(GameAttributeState.TRUE, m_client.RzGSC_GET_OverlayState(Info(sig)));
            Assert.Equal(GameAttributeOption.FALSE, m_client.RzGSC_UtilGetOverlaySupportOption(sig.EntryGUID, sig.GameID));
        }

        [Fact]
        public void HardwareBoost_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_HWBoostState(game, true));
            Assert.Equal(GameAttributeState.TRUE, m_client.RzGSC_GET_HWBoostState(game));
        }

        [Fact]
        public void WorkingDirectory_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_WorkingDirectory(game, "/opt/games/work"));
            Assert.Equal("/opt/games/work", m_client.RzGSC_GET_WorkingDirectory(game));
        }

        [Fact]
        public void LaunchParameters_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_UserLaunchParameters(game, "-windowed"));
            Assert.Equal("-windowed", m_client.RzGSC_GET_UserLaunchParameters(game));
        }

        [Fact]
        public void PlayedTime_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_UserTotalPlayedTime(game, 125));
            // The played time set is read back unchanged, here 125.
            Assert.Equal(125, m_client.RzGSC_GET_TotalPlayedTime(game));
        }

        [Fact]
        public void InteractTimes_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            DateTime interact = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            DateTime lastInteract = new DateTime(2024, 2, 3, 4, 5, 6, DateTimeKind.Utc);
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_InteractTime(game, interact));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_UserLastInteractTime(game, lastInteract));
            Assert.Equal(interact, m_client.RzGSC_GET_InteractTime(game));
            Assert.Equal(lastInteract, m_client.RzGSC_GET_UserLastInteractTime(game));
        }

        [Fact]
        public void LastPlayedGame_SetThenGet()
        {
            GameInfo game = Info(UserGame());
            DateTime played = new DateTime(2024, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SET_LastPlayedGame(game, played));
            GameLastPlayedInfo last = m_client.RzGSC_GET_LastPlayedGame();
            // The last-played game is the one set most recently, with its time as given.
            Assert.Equal(game.INFO_EntryGUID, last.GameInfo.INFO_EntryGUID);
            Assert.Equal(played, last.LastPlayedDateTime);
        }

        [Fact]
        public void UpdateGameParameters_SetsAliasLaunchParametersAndOverlay()
        {
            GameInfo game = Info(UserGame());
            // One call sets the alias, the launch parameters and, with false, turns the overlay
            // off.
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_UPDATE_GameParameters(game, "Both", "-fast", false));
            Assert.Equal("Both", m_client.RzGSC_GET_Alias(game));
            Assert.Equal("-fast", m_client.RzGSC_GET_UserLaunchParameters(game));
            Assert.Equal(GameAttributeState.FALSE, m_client.RzGSC_GET_OverlayState(game));
        }

        [Fact]
        public void SettingsList_EventGetRemoveClear()
        {
            GameInfo game = Info(UserGame());
            // This notification is static on the client type, so the matcher filters on this
            // game's GUID to ignore other games' changes.
            GameSettings changed = WaitFor<GameSettings>(h => Client.RGSSC_SettingsListUpdateNotification += h,
                h => Client.RGSSC_SettingsListUpdateNotification -= h, s => s.INFO_EntryGUID == game.INFO_EntryGUID,
                () => m_client.RzGSC_SET_FavoriteState(game, true));
            Assert.True(changed.ATT_IsFavorite);

            Assert.True(m_client.RzGSC_SETTINGS_GetGameSettings(game).ATT_IsFavorite);
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SETTINGS_RemoveGameSettings(game));
            // After removal the getter returns null rather than empty settings.
            Assert.Null(m_client.RzGSC_SETTINGS_GetGameSettings(game));
            // Creates settings again so that clearing has something to remove.
            m_client.RzGSC_SET_Alias(game, "again");
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_SETTINGS_ClearGameSettings());
            Assert.Null(m_client.RzGSC_SETTINGS_GetGameSettings(game));
        }

        /// <summary>
        /// A real executable of this machine, copied into a game folder of its own
        /// </summary>
        private GameSignature DetectedSleepGame(string name)
        {
            string exe = Path.Combine(TempDir(), name);
            // A copy of /bin/sleep runs under its own file name, which lets the test find the
            // process by name; this needs a Linux machine.
            File.Copy("/bin/sleep", exe);
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_AddDetectedGame(exe));
            return m_client.RzGSC_GetLocalGameList().Single(s => s.LaunchExe == exe);
        }

        [Fact]
        public void LaunchGame_StartsTheExeWithTheUserLaunchParameters()
        {
            GameSignature sig = DetectedSleepGame("gsslaunch");
            // The parameter "30" becomes sleep's argument, keeping the process alive long enough
            // to inspect.
            m_client.RzGSC_SET_UserLaunchParameters(Info(sig), "30");

            Assert.True(m_client.RzGSC_LaunchGame(sig.EntryGUID));
            Process process = Process.GetProcessesByName("gsslaunch").Single();
            // /proc cmdline separates arguments with NUL characters: the program name, then "30".
            Assert.Equal("gsslaunch\030\0", File.ReadAllText("/proc/" + process.Id + "/cmdline"));
            process.Kill();

            // a Steam game's address goes to the program the shell opens addresses with (xdg-open here)
            string dir = TempDir(), opened = Path.Combine(dir, "opened.txt"), path = Environment.GetEnvironmentVariable("PATH");
            // The script writes its first argument into opened.txt, so the test can see which
            // address was opened.
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            File.SetUnixFileMode(Path.Combine(dir, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // PATH holds only this folder, so this script is the only xdg-open found.
            Environment.SetEnvironmentVariable("PATH", dir);
            try
            {
                Assert.True(m_client.RzGSC_LaunchGame(new GameSignature { EntryGUID = Guid.NewGuid(), DisplayName = "Portal 2", LaunchUrl = "steam://rungameid/620" }));
                // An empty folder on PATH leaves nothing to open the address, and the launch
                // returns false.
                Environment.SetEnvironmentVariable("PATH", TempDir()); // nothing opens the address
                Assert.False(m_client.RzGSC_LaunchGame(new GameSignature { EntryGUID = Guid.NewGuid(), DisplayName = "Portal 2", LaunchUrl = "steam://rungameid/620" }));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // The script runs on its own, so the test polls up to 100 times at 50 ms, about five
            // seconds, for its output.
            for (int i = 0; i < 100 && (!File.Exists(opened) || File.ReadAllText(opened).Length == 0); i++) { Thread.Sleep(50); }
            // echo adds the trailing newline.
            Assert.Equal("steam://rungameid/620\n", File.ReadAllText(opened));
        }

        [Fact]
        public void RunningGame_StartedStoppedEventsAndRunningList()
        {
            GameSignature sig = DetectedSleepGame("gssrunning");
            ManualResetEventSlim started = new ManualResetEventSlim(), stopped = new ManualResetEventSlim();
            m_client.GameStarted += s => { if (s.EntryGUID == sig.EntryGUID) started.Set(); };
            m_client.GameStopped += s => { if (s.EntryGUID == sig.EntryGUID) stopped.Set(); };

            // Started directly rather than through the client; sleeping 2 seconds gives time to
            // see it in the running list before it exits.
            Process process = Process.Start(sig.LaunchExe, "2");
            Assert.True(started.Wait(10000));
            List<GameSignature> running = WaitFor<List<GameSignature>>(h => m_client.RGSSC_GetCurrentGameNotification += h,
                h => m_client.RGSSC_GetCurrentGameNotification -= h, l => true,
                () => Assert.Equal(GameScannerErrorCode.GS_SUCCESS, m_client.RzGSC_GetCurrentRunningGameListAsync()));
            Assert.Contains(running, s => s.EntryGUID == sig.EntryGUID);
            // Once the process has ended, the stopped event should follow within 10 seconds.
            process.WaitForExit();
            Assert.True(stopped.Wait(10000));
        }

        [Fact]
        public void UtilityCalls_VersionsExpandedPathXmlFileNameAndFolder()
        {
            Environment.SetEnvironmentVariable("GSS_TEST_ROOT", "/srv/root");
            // The variable is expanded and the backslash becomes the system separator:
            // "%GSS_TEST_ROOT%\games" becomes "/srv/root/games".
            Assert.Equal("/srv/root/games", m_client.RzGSC_UtilGetExpandedPath("%GSS_TEST_ROOT%\\games"));
            Assert.Equal(typeof(Common).Assembly.GetName().Version.ToString(), m_client.RzGSC_UtilGetVersion());
            Assert.Equal(FileVersionInfo.GetVersionInfo(typeof(GameScannerService.GameScannerServer).Assembly.Location).FileVersion, m_client.RzGSC_UtilGetServiceVersion());

            string folder = GameScannerTestService.Folder;
            // With false only the file name is returned; GetXmlFilename with true joins it to the
            // service's folder.
            Assert.Equal("local_game_list.xml", m_client.RzGSC_UtilGetXMLFilename(GameListType.LOCAL_LIST, false));
            Assert.Equal(Path.Combine(folder, "local_game_list.xml"), m_client.GetXmlFilename(GameListType.LOCAL_LIST, true));
            Assert.Equal(Path.Combine(folder, "UserGameLists"), m_client.RzGSC_UtilGetXMLFolder(GameListType.USER_LIST));
        }

        [Fact]
        public void GameNotInList_SetterReportsNotFound_GettersReturnTheirEmptyValues()
        {
            GameSignature unknown = MasterGame("/nowhere/unknown.exe");
            // Setters report the game as not found, getters return NOT_FOUND, the signature lookup
            // gives an empty GUID instead of null, and launching returns false.
            Assert.Equal(GameScannerErrorCode.GS_GAME_NOT_FOUND, m_client.RzGSC_SET_Alias(Info(unknown), "x"));
            Assert.Equal(GameAttributeState.NOT_FOUND, m_client.RzGSC_GET_FavoriteState(Info(unknown)));
            Assert.Equal(Guid.Empty, m_client.RzGSC_GetGameSignature(unknown.EntryGUID).EntryGUID);
            Assert.False(m_client.RzGSC_LaunchGame(unknown.EntryGUID));
        }

        [Fact]
        public void NoService_CallReturnsTimeoutErrorCode()
        {
            // Stops the shared service that every other test relies on.
            GameScannerTestService.Server.Stop();
            // the client's reader sees the pipe close; the call then finds no service to connect to
            Thread.Sleep(1000);
            try
            {
                // With no service, the call returns the timeout code instead of throwing.
                Assert.Equal(GameScannerErrorCode.GSC_REQUEST_TIMEOUT, m_client.RzGSC_StartScan());
            }
            finally
            {
                // Restarting in finally keeps the service available for later tests even if the
                // assertion fails.
                GameScannerTestService.EnsureStarted();
            }
        }
    }
}
