/*
 * Builds and holds the data a statistics front end shows: the game list, per-device statistics
 * read from XML files, and per-game mouse-map and heatmap items, plus PNG cache paths. Initialize
 * must run first, because it fixes the application directory that every cache path and
 * GameMapsItem is built from. Load then rebuilds the game list, reads the unit setting and user
 * folders, and calls LoadDisplayData. LoadDisplayData fills devices, statistics and map items,
 * then sorts _ActiveGamesList. Queries search these lists and load map XML on demand, while
 * AddGame, DeleteGame and PurgeGame change the lists and files on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

using Ixtelin.Stats.IPCManager;

using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.FrontEnd
{
	/// <summary>
	/// One _ActiveGamesList is shared by statistics loading, map scanning and every lookup, so the
	/// order of the Load steps decides what those lookups find.
	/// </summary>
	public class FrontEndManager
	{
        /// <summary>
        /// Set only through MeasurementType, and _IsMetric is derived from it there.
        /// </summary>
        private MeasurementSystemType _measurementType;
        private string _AppDir = "";
        private DeviceManager _DeviceManager = new DeviceManager();
        private UserManager _UserManager = new UserManager();
        private GameManager _GameManager = new GameManager();

        private string _HeatmapCacheFolderPath;
        private string _MouseMapCacheFolderPath;

        /// <summary>
        /// Starts true, so IsMetric reports metric until MeasurementType is first assigned.
        /// </summary>
        private bool _IsMetric = true;

        /// <summary>
        /// Holds the All games item and the registered games, plus unregistered games appended
        /// during LoadStatistics; SortGames reorders it in place, and GetLatestUpdatedGame relies
        /// on that order.
        /// </summary>
        private List<GameItem> _ActiveGamesList = new List<GameItem>();

        /// <summary>
        /// Background image paths for the All games views; each stays empty until ScanHeatMaps or
        /// ScanMouseMaps finds its user folder.
        /// </summary>
        private string _AllGamesHeatmapBackgroundImagePath = "";
        private string _AllGamesMouseMapBackgroundImagePath = "";
        /// <summary>
        /// Cache image paths for the All games mouse map, one per history range, rebuilt on every
        /// ScanMouseMaps call even when the mouse maps folder is missing.
        /// </summary>
        private string _AllGamesMouseMapCachePath_Today = "";
        private string _AllGamesMouseMapCachePath_ThisWeek = "";
        private string _AllGamesMouseMapCachePath_LastSession = "";
        private string _AllGamesMouseMapCachePath_AllTime = "";
        /// <summary>
        /// One entry per active device that yielded at least one loadable stats file;
        /// LoadStatistics rebuilds it from scratch.
        /// </summary>
        private List<StatisticsItem> _AllStats = new List<StatisticsItem>();
        /// <summary>
        /// One entry per game that has mouse-map or heatmap XML or was added through AddGame;
        /// ScanMouseMaps clears it and ScanHeatMaps only appends to it.
        /// </summary>
        private List<GameMapsItem> _AllGameMaps = new List<GameMapsItem>();
        private bool _IsInitialized = false;

        //-----------------------------------------------------------------
        public FrontEndManager()
        {           
        }

        ~FrontEndManager()
        {
        }

        //-----------------------------------------------------------------
        public MeasurementSystemType MeasurementType
        {
            get
            {
                return _measurementType;
            }
            set
            {
                // An event is raised only when the stored value really changes, except in the
                // default case below, which always raises it.
                bool fTriggerChange = false;

                if (_measurementType != value)
                {
                    fTriggerChange = true;
                }

                _measurementType = value;

                // Example: going from Imperial to Metric sets _IsMetric true and raises
                // OnSystemOfUnitsChange; assigning Metric a second time sets it true again but
                // raises nothing.
                switch (_measurementType)
                {
                    case MeasurementSystemType.Metric:
                        ZallaRio.WriteLine("IsMetric : true");
                        _IsMetric = true;
                        break;

                    case MeasurementSystemType.Imperial:
                        _IsMetric = false;
                        ZallaRio.WriteLine("IsMetric : false");
                        break;

                    // Any other value defers to the IsMetric flag of RegionInfo.CurrentRegion, and
                    // fTriggerChange is forced, so listeners are notified on every such assignment
                    // even if the stored value is unchanged.
                    default:
                        fTriggerChange = true;
                        ZallaRio.WriteLine("CurrentRegions :" + RegionInfo.CurrentRegion.DisplayName + "  IsMetric :" + RegionInfo.CurrentRegion.IsMetric.ToString());
                        if (RegionInfo.CurrentRegion.IsMetric)
                        {
                            _IsMetric = true;
                        }
                        else
                        {
                            _IsMetric = false;
                        }
                        break;
                }

                // Handlers run only after _IsMetric has been updated, so reading IsMetric inside a
                // handler gives the new value.
                if ((fTriggerChange) && (OnSystemOfUnitsChange != null))
                {
                    OnSystemOfUnitsChange(this, new EventArgs());
                }
            }
        }

        //-----------------------------------------------------------------
        public bool IsMetric
        {
            get
            {
                return _IsMetric;
            }
        }

        
        //-----------------------------------------------------------------
        public void Initialize()
        {
            // Before this runs, _AppDir is empty and the cache folder fields are null, so every
            // path builder and every GameMapsItem created below depends on this call coming first.
            _AppDir = AppDomain.CurrentDomain.BaseDirectory;
            // CreateMapCacheDirectories and the Clear methods rebuild these same two paths from
            // _AppDir instead of reading these fields.
            _HeatmapCacheFolderPath = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.HEATMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME);
            _MouseMapCacheFolderPath = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME);

            // Both managers receive the same base directory; Load and LoadGameData depend on them
            // having been initialized here.
            _UserManager.Initialize(_AppDir);
            _GameManager.Initialize(_AppDir);
            _IsInitialized = true;
        }

        //-----------------------------------------------------------------
        public String GenerateMouseMapBitmapCachePath(String mappath)
        {
            string cachepath = "";

            // Only the file name of mappath is kept and its extension is swapped, so a map at
            // D:\maps\Game1.xml gives Game1.png inside the mouse-map cache folder under _AppDir.
            string bitmapname = Path.ChangeExtension(Path.GetFileName(mappath), ".png");
            cachepath = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME, bitmapname);
           
            return cachepath;
        }

        //-----------------------------------------------------------------
        public String GenerateMouseClickHeatMapBitmapCachePath(String mappath)
        {
            string cachepath = "";

            // Same naming as GenerateMouseMapBitmapCachePath but under the heatmaps cache folder,
            // so the two images built from one XML name land in different folders.
            string bitmapname = Path.ChangeExtension(Path.GetFileName(mappath), ".png");
            cachepath = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.HEATMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME, bitmapname);

            return cachepath;
        }

        //-----------------------------------------------------------------
        public void Uninitialize()
        {
            // Only devices and the game list are emptied; _AllStats and _AllGameMaps keep their
            // entries until the next LoadDisplayData.
            _DeviceManager.Clear();
            _ActiveGamesList.Clear();
        }

        //-----------------------------------------------------------------
        public void Load()
        {
            // The game list is rebuilt first so stats and map files can be matched against it, and
            // LoadUserData assigns the static stats and device-info paths before LoadDisplayData
            // calls LoadDevices and LoadStatistics.
            AddAllKnownGamesToActiveList();
            LoadSettingsData();
            LoadUserData();
			LoadDisplayData();

            // Cached PNGs left from earlier are deleted after loading, then the cache folders are
            // created if missing so new images have somewhere to go.
            ClearMapCache();
            CreateMapCacheDirectories();
        }

        //-----------------------------------------------------------------
        public void GssRescan()
        {
            // Hands off to _GameManager.Rescan without touching _ActiveGamesList; LoadGameData or
            // Load copies the manager's games into it.
            _GameManager.Rescan();
        }
        
        //-----------------------------------------------------------------
        public void LoadGameData()
        {
            // Rebuilding the list drops unregistered games added by LoadStatistics and leaves it
            // unsorted with the All games item first until LoadDisplayData runs again.
            _GameManager.Refresh();
            AddAllKnownGamesToActiveList();
        }

        //------------------------------------------------------------------------
        public bool SkipDataLoading {
            get;
            set;
        }

        //-----------------------------------------------------------------
        public void LoadDisplayData()
        {
            if (!SkipDataLoading)
            {
                LoadDevices();
                LoadStatistics();
                ScanMouseMaps();
                ScanHeatMaps();
            }

            // These steps run even with loading skipped, so settings, order and overrides are
            // reapplied to whatever the list holds now.
            LoadGameSettings();
            
            // Sorting must follow LoadStatistics, because that step sets LatestUpdatedStats and
            // can append unregistered games.
            SortGames();

            _GameManager.MatchOverrides(_ActiveGamesList);

            _DeviceManager.OverrideDisplayName();
            // Want this line of code here to flush out the no longer are in scope reference of the deleted userItem
            GC.Collect();
        }

        //-----------------------------------------------------------------
        private void LoadSettingsData()
        {
            // Assigning through the property, not the field, updates _IsMetric and may raise
            // OnSystemOfUnitsChange in the middle of Load.
            MeasurementType = AnalyticsSettings.GetMeasurementSystem();
        }

        //-----------------------------------------------------------------
        private void LoadGameSettings()
        {
            // CreateDirectory does nothing when the folder already exists, so repeated loads don't
            // fail here.
            Directory.CreateDirectory(UserManager.GetGameSettingsFolder());

            foreach (GameItem gi in _ActiveGamesList)
            {
                // Each game's settings file name is derived from its stats file name, so a game
                // keeps the same settings file as long as GeneratedStatsFileName stays the same.
                gi.GameUiSettingsPath = SafeFileName.GenerateUiSettingsFilename(gi.GeneratedStatsFileName);
                gi.LoadSettings();
            }
        }

        //-----------------------------------------------------------------
        private void LoadUserData()
        {
            // Refresh runs before the folder paths are read from UserManager, and those paths are
            // stored in the static DeviceManager and DeviceDescriptor members.
            _UserManager.Refresh();

            DeviceManager.DeviceStatsFolderPath = UserManager.GetStatsFolder();
            DeviceManager.DeviceInfoFilePath = ResourcesManager.GetAvailableDeviceInfoFile();
            DeviceDescriptor.StatsFolder = UserManager.GetStatsFolder();
        }

        

        //-----------------------------------------------------------------
        private void LoadDevices()
        {
            _DeviceManager.Load();
        }
        
        //-----------------------------------------------------------------
        private void LoadStatistics()
        {
            ZallaRio.WriteLine("Initiated statistics data loading.");
            // Rebuilt on every call; devices whose folder is missing or holds no loadable stats
            // files get no entry.
            _AllStats.Clear();

            foreach (DeviceDescriptor dd in _DeviceManager.ActiveDevices)
            {
                // Devices whose stats folder doesn't exist are skipped without any entry or
                // logging.
                string devicepath = dd.FullPath;

                if (Directory.Exists(devicepath))
                {
                    // Each XML file at the top level of a device folder holds one game's stats and
                    // is named after that game's GeneratedStatsFileName.
                    string[] files = Directory.GetFiles(devicepath, "*.xml", SearchOption.TopDirectoryOnly);

                    StatisticsItem si = new StatisticsItem();
                    si.Descriptor = dd;


                    // Accumulates every game's stats for this device, to become the device's All
                    // games entry further down.
                    DeviceStats allgamesdevicestats = new DeviceStats();

                    // Go through each stats game file and create internal data for it
                    foreach (string filepath in files)
                    {

                        string filename = Path.GetFileNameWithoutExtension(filepath);
                        // Sometimes there is a xml file in the device folder
                        // We need to exclude that
                        if (string.Compare(filename, FileDefinitions.DEVICEDESCRIPTOR, true) == 0)
                        {
                            continue;
                        }

                        // Matching ignores case and runs against _ActiveGamesList; a file with no
                        // match becomes a new cloud game appended to that list, so later files and
                        // the map scans find it too.
                        GameItem game = FindMatchFromKnownGamesList(filename);
                        if (game == null)
                        {
                            game = new GameItem(filename, "");
                            game.IsCloudGame = true;
                            _ActiveGamesList.Add(game);

                            ZallaRio.WriteLine("Loading stats - unregistered game : " + filepath);
                        }
                        else
                        {
                            ZallaRio.WriteLine("Loading stats - registered game : " + filepath);
                        }

                        if (game != null)
                        {
                            // Files for which Load returns null are still matched or added as
                            // games above, but they contribute no stats.
                            DeviceStats ds = DeviceStats.Load(filepath);

                            // We prompt user to enter cloud account when cloud game prefix guid does not match existing cloud account guid or when no cloud account is found
                            // Make sure we display recently played games correctly by updating the cloud account guid whenever valid game cloud guid prefix is not 32 zeros
                            if (ds != null && game.IsCloudGame && game.EntryGuid == Guid.Empty && !string.IsNullOrEmpty(ds.GameGuid))
                            {
                                game.EntryGuid = new Guid(ds.GameGuid);
                            }

                            // Keep track of each game's latest update samples
                            if (ds != null && ds.LastUpdated > game.LatestUpdatedStats)
                            {
                                game.LatestUpdatedStats = ds.LastUpdated;
                            }

                            if (ds != null)
                            {
                                // NOTE: Add the 'All games' stats here too
                                allgamesdevicestats.AddStats(ds);

                                GameStats gamestats = new GameStats();
                                gamestats.Stats = ds;
                                gamestats.Game = game;

                                si.StatsPerGame.Add(gamestats);
                            }
                        }
                    }

                    // The All games entry is appended after the per-game entries, and the device
                    // gets an entry only when at least one file loaded.
                    if (si.StatsPerGame.Count() > 0)
                    {
                        // Add the individual device's "all games" stats to this statistics item node
                        GameStats allgamesstats = new GameStats();
                        allgamesstats.Stats = allgamesdevicestats;
                        allgamesstats.Game = GameItem.GetGameItemForAllGames();

                        si.StatsPerGame.Add(allgamesstats);

                        _AllStats.Add(si);
                    }
                }
            }

            ZallaRio.WriteLine("Completed statistics data loading.");
        }

        void SortGames()
        {
            // Three groups are built: games with stats sorted newest first, games without stats
            // sorted by display name ignoring case, then the All games item. Example: A at 10:00,
            // B at 12:00, and unstamped zeta and Alpha give B, A, Alpha, zeta, All games.
            List<GameItem> gameswithupdatefactors = new List<GameItem>();
            List<GameItem> gameswithoutupdatefactors = new List<GameItem>();

            // We get last updated time from the stores updated data of reach game
            // Sort games based on last updated time
            // If game does not have a last updated value, it gets put in with a second sort based on their name
            GameItem allgamesitem = null; // put this one at the end of the list

            // A LatestUpdatedStats of DateTime.MinValue means no loaded stats file ever set it for
            // this game.
            foreach (GameItem gi in _ActiveGamesList)
            {
                if (gi.IsAllGames)
                {
                    allgamesitem = gi;
                }
                else if (gi.LatestUpdatedStats == DateTime.MinValue)
                {
                    gameswithoutupdatefactors.Add(gi);
                }
                else
                {
                    gameswithupdatefactors.Add(gi);
                }
            }

            gameswithupdatefactors.Sort(
               delegate(GameItem a, GameItem b)
               {
                   // The reversed comparison gives descending order; List.Sort is not stable, so
                   // games with equal times may come out in either order.
                   if (a.LatestUpdatedStats > b.LatestUpdatedStats) return -1;
                   else if (a.LatestUpdatedStats < b.LatestUpdatedStats) return 1;
                   else return 0;
               }
            );

            gameswithoutupdatefactors.Sort(
                delegate(GameItem a, GameItem b)
                {
                    // The third argument makes the name comparison ignore case.
                    return string.Compare(a.DisplayName, b.DisplayName, true);
                }  
            );

            // The list is refilled in place, so callers holding the ActiveGameList reference see
            // the new order.
            _ActiveGamesList.Clear();
            _ActiveGamesList.AddRange(gameswithupdatefactors);
            _ActiveGamesList.AddRange(gameswithoutupdatefactors);
            // The All games item goes last, and GetLatestUpdatedGame relies on the first other
            // item being the newest.
            _ActiveGamesList.Add(allgamesitem);
        }


        //------------------------------------------------------------------
        // Create map cache and heatmap cache directories
        private void CreateMapCacheDirectories()
        {
            // Failures are written out and then swallowed, so Load continues even if the cache
            // folders could not be created.
            try
            {
                string cachedir = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.HEATMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME);
                if (!Directory.Exists(cachedir)) { Directory.CreateDirectory(cachedir); }

                cachedir = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME);
                if (!Directory.Exists(cachedir)) { Directory.CreateDirectory(cachedir); }
            }
            catch (Exception)
            {
                ZallaRio.WriteLine("Could not create map cache directory.");
            }
        }

        //-----------------------------------------------------------------
        public void ScanMouseMaps()
        {
            ZallaRio.WriteLine("Initiated mouse map data loading.");
            // Clearing here resets all map items, so ScanHeatMaps, which only appends, must run
            // after this within one load.
            _AllGameMaps.Clear();

            // The four All games cache paths are computed before the folder check, so they are set
            // even when no mouse maps exist.
            _AllGamesMouseMapCachePath_Today = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME, FileDefinitions.ALLGAMESFILENAME + FileDefinitions.TODAYSUFFIX + ".png");
            _AllGamesMouseMapCachePath_ThisWeek = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME, FileDefinitions.ALLGAMESFILENAME + FileDefinitions.THISWEEKSUFFIX + ".png");
            _AllGamesMouseMapCachePath_LastSession = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME, FileDefinitions.ALLGAMESFILENAME + FileDefinitions.LASTSESSIONSUFFIX + ".png");
            _AllGamesMouseMapCachePath_AllTime = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME, FileDefinitions.ALLGAMESFILENAME + FileDefinitions.ALLTIMESUFFIX + ".png");

            // Without a mouse maps folder, _AllGameMaps stays empty and the background image path
            // keeps its previous value.
            if (!Directory.Exists(UserManager.GetMouseMapsFolder()))
            {
                return;
            }

            _AllGamesMouseMapBackgroundImagePath = Path.Combine(UserManager.GetMouseMapsFolder(), FileDefinitions.ALLGAMESFILENAME + ".png");
            // Only top-level XML files are read here, unlike ScanHeatMaps, which also searches
            // subfolders.
            string[] files = Directory.GetFiles(UserManager.GetMouseMapsFolder(), "*.xml", SearchOption.TopDirectoryOnly);

            // Go through each mouse map file and match it with a known game
            // Create a game map item based on the match
            foreach (string filepath in files)
            {
                string gamename = Path.GetFileNameWithoutExtension(filepath);
                GameItem game = FindMatchFromKnownGamesList(gamename);
                // Files whose name matches no game in _ActiveGamesList are skipped without
                // creating a map item.
                if (game != null)
                {
                    GameMapsItem gmi = new GameMapsItem(_AppDir, UserManager.GetHeatMapsFolder(), UserManager.GetMouseMapsFolder(), _HeatmapCacheFolderPath, _MouseMapCacheFolderPath, game.GeneratedStatsFileName);
                    gmi.MouseMapXmlPath = filepath;
                    gmi.Game = game;

                    _AllGameMaps.Add(gmi);
                }
            }

            ZallaRio.WriteLine("Completed mouse map data loading.");
        }

        //-----------------------------------------------------------------
        public void ScanHeatMaps()
        {
            ZallaRio.WriteLine("Initiated heatmap data loading.");

            // Returning here also skips the device loop, so no heatmap devices are attached when
            // the heatmaps folder is missing.
            if (!Directory.Exists(UserManager.GetHeatMapsFolder()))
            {
                return;
            }

            string gamebackgroundfolder = UserManager.GetGameCustomBackgroundFolder();
            // The custom background folder is created if needed before its path is used for the
            // All games background image.
            Directory.CreateDirectory(gamebackgroundfolder);
            _AllGamesHeatmapBackgroundImagePath = Path.Combine(UserManager.GetGameCustomBackgroundFolder(), FileDefinitions.ALLGAMESFILENAME + ".png");

            // AllDirectories also picks up XML files in subfolders, so same-named files in
            // different subfolders resolve to one map item through the lookup below.
            string[] files = Directory.GetFiles(UserManager.GetHeatMapsFolder(), "*.xml", SearchOption.AllDirectories);

            // Go through each heatmap file and match it with a known game
            // Create a game map item based on the match
            foreach (string filepath in files)
            {
                string gamename = Path.GetFileNameWithoutExtension(filepath);
                // A game that already got a mouse-map item reuses it, so the scans give each game
                // at most one GameMapsItem.
                GameMapsItem gmi = FindMatchFromExistingMapsList(gamename);

                if (gmi == null)
                {
                    GameItem game = FindMatchFromKnownGamesList(gamename);

                    if (game != null)
                    {
                        gmi = new GameMapsItem(_AppDir, UserManager.GetHeatMapsFolder(), UserManager.GetMouseMapsFolder(), _HeatmapCacheFolderPath, _MouseMapCacheFolderPath, game.GeneratedStatsFileName);

                        gmi.Game = game;
                        // The mouse-map XML path points at a same-named file in the mouse maps
                        // folder, whether or not that file exists.
                        gmi.MouseMapXmlPath = Path.Combine(UserManager.GetMouseMapsFolder(), Path.GetFileName(filepath));
                        
                        _AllGameMaps.Add(gmi);
                    }
                }
            }

            // Go through all games, games already contain a list of devices
            // Look for matching heatmaps
            foreach (DeviceDescriptor dd in _DeviceManager.ActiveDevices)
            {
                // Only mouse-type devices are attached, and each one goes to every map item; 2
                // mouse devices and 5 map items make 10 AddHeatmapDevice calls.
                if (dd.DeviceType == RzDeviceType.Mouse)
                {
                    foreach (GameMapsItem game in _AllGameMaps)
                    {
                        game.AddHeatmapDevice(_AppDir, UserManager.GetHeatMapsFolder(), _HeatmapCacheFolderPath, dd);
                    }
                }
            }

            ZallaRio.WriteLine("Completed heatmap data loading.");
        }

        //------------------------------------------------------------------
        public void ClearMapCache()
        {
            // The heatmap cache is cleared first, then the mouse-map cache, and each step handles
            // its own failures.
            ClearMouseClickMapCache();
            ClearMouseMapCache();
        }

        //------------------------------------------------------------------
        public void ClearMouseClickMapCache()
        {
            string dir = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.HEATMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME);

            // A missing folder simply returns; each file is deleted in its own try, so one file
            // that can't be deleted doesn't stop the rest.
            if (!Directory.Exists(dir))
            {
                return;
            }

            string[] files = Directory.GetFiles(dir);

            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                    ZallaRio.WriteLine("ClearMouseClickMapCache failed");
                }
            }
        }

        //------------------------------------------------------------------
        public void ClearMouseMapCache()
        {
            string dir = Path.Combine(_AppDir, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, FileDefinitions.CACHEFOLDERNAME);

            // The outer try covers GetFiles throwing, as it does with DirectoryNotFoundException
            // when the folder is missing; the inner try isolates each file.
            try
            {
                string[] files = Directory.GetFiles(dir);

                foreach (string file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        ZallaRio.WriteLine("ClearMouseMapCache failed");
                    }
                }
            }
            catch (Exception)
            {
                ZallaRio.WriteLine("ClearMouseMapCache2 failed");
            }
        }

        //-----------------------------------------------------------------
        private GameMapsItem FindMatchFromExistingMapsList(string name)
        {
            // GeneratedStatsFileName is compared ignoring case, items without a Game are passed
            // over, and the first match wins.
            foreach (GameMapsItem gi in _AllGameMaps)
            {
                if (gi.Game != null)
                {
                    if (string.Compare(gi.Game.GeneratedStatsFileName, name, true) == 0)
                    {
                        return gi;
                    }
                }
            }
            return null;
        }

        //-----------------------------------------------------------------
        private void AddAllKnownGamesToActiveList()
        {
            // The All games item is added first here; SortGames later moves it to the end.
            _ActiveGamesList.Clear();
            GameItem allitem = GameItem.GetGameItemForAllGames();
            _ActiveGamesList.Add(allitem);

            // Only item references are copied, so both lists share the same GameItem objects with
            // _GameManager.
            foreach (GameItem gi in _GameManager.ActiveGamesList)
            {
                _ActiveGamesList.Add(gi);
            }
        }

        //-----------------------------------------------------------------
        private void UpdateActiveGameList()
        {
            // Reconciles _ActiveGamesList with _GameManager.ActiveGamesList using ==: kept items
            // stay in place, new ones are appended and the rest are removed. Example: active [All,
            // A, B] and managed [A, C] give [A, C], since the All games item isn't in the managed
            // list.
            List<GameItem> managedCopy = new List<GameItem>();
            managedCopy.AddRange(_GameManager.ActiveGamesList);

            List<GameItem> activeCopy = new List<GameItem>();
            activeCopy.AddRange(_ActiveGamesList);

            // add new entries to _ActiveGamesList
            foreach (GameItem newGi in managedCopy)
            {
                GameItem existingGi = null;
                foreach (GameItem matchGi in activeCopy)
                {
                    if (matchGi == newGi)
                    {
                        existingGi = matchGi;
                        break;
                    }
                }

                if (existingGi != null)
                {
                    activeCopy.Remove(existingGi);
                }
                else
                {
                    _ActiveGamesList.Add(newGi);
                }
            }

            // delete old entries from _ActiveGamesList
            foreach (GameItem oldGi in activeCopy)
            {
                _ActiveGamesList.Remove(oldGi);
            }
        }

        //-----------------------------------------------------------------
        private GameItem FindMatchFromKnownGamesList(string name)
        {
            // The comparison ignores case and returns the first hit, so two games with the same
            // stats name resolve to whichever comes earlier in the current list order.
            foreach (GameItem gi in _ActiveGamesList)
            {
                if (string.Compare(gi.GeneratedStatsFileName, name, true) == 0)
                {
                    return gi;
                }
            }
            return null;
        }

        //-----------------------------------------------------------------
        public String AllGamesMouseMapCachePath_AllTime
        {
            get
            {
                return _AllGamesMouseMapCachePath_AllTime;
            }

            set
            {
                this._AllGamesMouseMapCachePath_AllTime = value;
            }
        }

        //-----------------------------------------------------------------
        public String AllGamesMouseMapCachePath_LastSession
        {
            get
            {
                return _AllGamesMouseMapCachePath_LastSession;
            }

            set
            {
                _AllGamesMouseMapCachePath_LastSession = value;
            }
        }

        //-----------------------------------------------------------------
        public String AllGamesMouseMapCachePath_Today
        {
            get
            {
                return _AllGamesMouseMapCachePath_Today;
            }
        }

        //-----------------------------------------------------------------
        public String AllGamesMouseMapCachePath_ThisWeek
        {
            get
            {
                return _AllGamesMouseMapCachePath_ThisWeek;
            }
        }

        //-----------------------------------------------------------------
        public String GetAllGamesHeatmapCachePath(DeviceDescriptor dd, HistoryTypes history)
        {
            string devicename;
            // Example: a device named Mouse1 with edition 3 and layout US gives
            // ALLGAMESFILENAME_Mouse1_3_US, which goes with the history to
            // SafeFileName.GenerateTargetFilename; a null descriptor is named like the all-devices
            // descriptor.
            if (dd == DeviceDescriptor.GetAllDevicesDescriptor())
            {
                devicename = FileDefinitions.ALLDEVICES;
            }
            else if (dd == DeviceDescriptor.GetOtherDevicesDescriptor())
            {
                devicename = FileDefinitions.OTHERDEVICES;
            }
            else
            {
                if(dd != null)
                    devicename = String.Format("{0}_{1}_{2}", dd.Name, dd.EditionID, dd.KeyboardLayout);
                else
                    devicename = FileDefinitions.ALLDEVICES;
            }

            string cachefile = String.Format("{0}_{1}", FileDefinitions.ALLGAMESFILENAME, devicename);
            return SafeFileName.GenerateTargetFilename(_HeatmapCacheFolderPath, cachefile, ".png", history);
        }

        //-----------------------------------------------------------------
        public String GetOtherDevicesHeatmapCachePath(GameItem game, HistoryTypes history)
        {
            // The name joins OTHERDEVICES, the keyboard enum value as an integer, a literal 0 and
            // the game's stats name; GetAllDevicesHeatmapCachePath uses the same layout with
            // ALLDEVICES.
            string cachefile = String.Format("{0}_{1}_{2}_{3}", FileDefinitions.OTHERDEVICES, (int)RzDeviceType.Keyboard, 0, game.GeneratedStatsFileName);
            return SafeFileName.GenerateTargetFilename(_HeatmapCacheFolderPath, cachefile, ".png", history);
        }

        //-----------------------------------------------------------------
        public String GetAllDevicesHeatmapCachePath(GameItem game, HistoryTypes history)
        {
            string cachefile = String.Format("{0}_{1}_{2}_{3}", FileDefinitions.ALLDEVICES, (int)RzDeviceType.Keyboard, 0, game.GeneratedStatsFileName);
            return SafeFileName.GenerateTargetFilename(_HeatmapCacheFolderPath, cachefile, ".png", history);
        }
        //-----------------------------------------------------------------
        public UserItem User
        {
            get
            {
                return _UserManager.Info;
            }
        }

        //-----------------------------------------------------------------
        public List<DeviceDescriptor> Devices
        {
            get
            {
                return _DeviceManager.ActiveDevices;
            }
        }
        
        //-----------------------------------------------------------------
        public List<GameItem> ActiveGameList
        {
            get
            {
                // The list object itself is returned, so callers see the in-place changes made
                // later by SortGames, AddGame and LoadStatistics.
                return _ActiveGamesList;
            }
        }

        //-----------------------------------------------------------------
        public GameItem GetGameItem(GameIdentifier gid)
        {
            // A null id gives null; otherwise the first item whose GameId equals gid is returned,
            // and GetGameSettings searches the same way.
            if (gid == null)
            {
                return null;
            }

            foreach (GameItem gi in _ActiveGamesList)
            {
                if (gi.GameId.Equals(gid))
                {
                    return gi;
                }
            }
            return null;
        }

        /// <summary>
        /// Relies on SortGames: after sorting, the first item that isn't All games is the most
        /// recently updated game, or the alphabetically first one when no game has stats; null when
        /// only All games is present.
        /// </summary>
        public GameItem GetLatestUpdatedGame()
        {
            foreach (GameItem gi in _ActiveGamesList)
            {
                if (!gi.IsAllGames)
                {
                    return gi;
                }
            }
            return null;
        }

        //-----------------------------------------------------------------
        public GameSettings GetGameSettings(GameIdentifier gid)
        {
            if (gid == null)
            {
                return null;
            }

            foreach (GameItem gi in _ActiveGamesList)
            {
                if (gi.GameId.Equals(gid))
                {
                    return gi.GameSettings;
                }
            }
            return null;
        }

        //-----------------------------------------------------------------
        public StatisticsItem GetStatistics(DeviceDescriptor dd)
        {
            foreach (StatisticsItem si in _AllStats)
            {
                // Devices match on ID, edition and keyboard layout instead of object identity, so
                // another descriptor instance with equal values still finds its entry.
                if (si.Descriptor.ID == dd.ID && si.Descriptor.EditionID == dd.EditionID && si.Descriptor.KeyboardLayout == dd.KeyboardLayout)
                {
                    return si;
                }
            }

            return null;
        }

        //-----------------------------------------------------------------
        public GameMapsItem GetMapsItem(GameItem gi)
        {
            if (gi == null)
            {
                return null;
            }

            // Compares with ==, and the first matching item is returned; gives null when gi is
            // null or nothing matches.
            foreach (GameMapsItem gm in _AllGameMaps)
            {
                if (gm.Game == gi)
                {
                    return gm;
                }
            }

            return null;
        }

        //-----------------------------------------------------------------
        public void LoadAllGamesMousemapXML()
        {
            // Loads each item's mouse-map XML once, skipping items already flagged as loaded;
            // LoadAllGamesHeatmapXML does the same for heatmap XML.
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (!gmi.MouseMapXmlLoaded)
                {
                    gmi.LoadMouseMapXml();
                }
            }
        }

        //-----------------------------------------------------------------
        public void LoadAllGamesHeatmapXML()
        {
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (!gmi.HeatmapXmlLoaded)
                {
                    gmi.LoadHeatmapXml();
                }
            }
        }

        //-----------------------------------------------------------------
        public MapDataMouse GetMouseMap(GameItem gi, HistoryTypes history)
        {

            // Loads the matching item's XML on first request; only the first matching item
            // answers, and null means the game has no map item.
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (gmi.Game == gi)
                {
                    if (!gmi.MouseMapXmlLoaded)
                    {
                        gmi.LoadMouseMapXml();
                    }

                    return gmi.GetMouseMap(history);
                }
            }

            return null;
        }

        //-----------------------------------------------------------------
        public List<MapDataMouse> GetMouseMaps(HistoryTypes history)
        {
            List<MapDataMouse> maps = new List<MapDataMouse>();

            // Unlike GetMouseMap, this loads no XML, so items not yet loaded are queried as they
            // are; calling LoadAllGamesMousemapXML beforehand has every item loaded first.
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                MapDataMouse map = gmi.GetMouseMap(history);
                if (map != null)
                {
                    maps.Add(map);
                }
            }

            return maps;
        }

        //-----------------------------------------------------------------
        public MapDataHeatmap GetHeatmap(GameItem gi, DeviceDescriptor dd, HistoryTypes history)
        {
            // Same lazy loading as GetMouseMap, using the heatmap XML and passing dd and history
            // to the first matching item.
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (gmi.Game == gi)
                {
                    if (!gmi.HeatmapXmlLoaded)
                    {
                        gmi.LoadHeatmapXml();
                    }

                    return gmi.GetHeatmap(dd, history);
                }
            }

            return null;
        }
        //-----------------------------------------------------------------
        public List<MapDataHeatmap> GetHeatmaps(DeviceDescriptor dd, HistoryTypes history)
        {
            List<MapDataHeatmap> maps = new List<MapDataHeatmap>();

            // No XML is loaded here either, so LoadAllGamesHeatmapXML should run first if every
            // item's heatmap data is needed.
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                MapDataHeatmap map = gmi.GetHeatmap(dd, history);
                if (map != null)
                {
                    maps.Add(map);
                }
            }

            return maps;
        }

        //-----------------------------------------------------------------
        public List<MapDataHeatmap> GetHeatmapsIxtelinDevicesOnly(GameItem gi, HistoryTypes history)
        {
            List<MapDataHeatmap> maps = new List<MapDataHeatmap>();

            // This first pass loads heatmap XML for every item when gi is All games, otherwise
            // only for the first matching item before stopping.
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (gi.IsAllGames || gmi.Game == gi)
                {
                    if (!gmi.HeatmapXmlLoaded)
                    {
                        gmi.LoadHeatmapXml();
                    }

                    if (!gi.IsAllGames)
                    {
                        break;
                    }
                }
            }

            // The second pass takes one map per heatmap device of each selected item for the
            // history, leaving out the all-devices and other-devices entries and skipping null
            // maps.
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (gi.IsAllGames || gmi.Game == gi)
                {
                    foreach (HeatmapDevice hd in gmi.HeatmapDevices)
                    {
                        // Don't support other devices in this method
                        if (hd.Device != DeviceDescriptor.GetAllDevicesDescriptor() && hd.Device != DeviceDescriptor.GetOtherDevicesDescriptor())
                        {
                            MapDataHeatmap map = hd.GetMap(history);
                            if (map != null)
                            {
                                maps.Add(map);
                            }
                        }
                    }
                }
            }

            return maps;
        }

        //-----------------------------------------------------------------
        public List<MapDataHeatmap> GetHeatmapsAllDevicesOnly(GameItem gi, HistoryTypes history)
        {
            List<MapDataHeatmap> maps = new List<MapDataHeatmap>();

            // Yields at most one map per item: the inner loop stops at the first all-devices entry
            // whether its map is null or not, and no XML is loaded here.
            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (gi.IsAllGames || gmi.Game == gi)
                {
                    foreach (HeatmapDevice hd in gmi.HeatmapDevices)
                    {
                        if (hd.Device == DeviceDescriptor.GetAllDevicesDescriptor())
                        {
                            MapDataHeatmap map = hd.GetMap(history);
                            if (map == null)
                            {
                                break;
                            }

                            maps.Add(map);
                            break;
                        }
                    }
                }
            }

            return maps;
        }

        //-----------------------------------------------------------------
        public DateTime GetLastPlayedMouseMap(GameItem gi)
        {
            // For All games the latest time across every map item is kept, while for one game the
            // first matching item's time is returned at once. Items at 09:00 and 14:00 give 14:00
            // for All games, and no match gives DateTime.MinValue.
            DateTime lastplayed = DateTime.MinValue;

            bool isAllGames = gi.IsAllGames;

            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                DateTime tempTime = gmi.LastPlayedMouseMap;

                if(isAllGames)
                {
                    if(tempTime > lastplayed)
                    {
                        lastplayed = tempTime;
                    }
                }
                else if (gmi.Game == gi)
                {
                    return tempTime;
                }
            }

            return lastplayed;
        }

        //-----------------------------------------------------------------
        public double GetHoursPlayedMouseMap(GameItem gi, HistoryTypes history)
        {
            // For All games only positive hours are summed, so 2.0, 0 and 0.5 give 2.5; for one
            // game the first matching item's value is returned unchanged, and no match gives 0.
            double totalhrs = 0;

            bool isAllGames = gi.IsAllGames;

            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                double tempTotalHrs = gmi.GetHoursPlayedMouseMap(history);

                if (isAllGames)
                {
                    if (tempTotalHrs > 0)
                    {
                        totalhrs += tempTotalHrs;
                    }
                }
                else if (gmi.Game == gi)
                {
                    return tempTotalHrs;
                }
            }

            return totalhrs;
        }

        //-----------------------------------------------------------------
        public DateTime GetLastPlayedHeatmap(GameItem gi, DeviceDescriptor dd)
        {
            // Same rule as GetLastPlayedMouseMap, with dd passed to each item so the time is taken
            // per device.
            DateTime lastPlayed = DateTime.MinValue;
            DateTime tempLastPlayed = DateTime.MinValue;
            bool isAllGames = gi.IsAllGames;

            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (isAllGames)
                {
                    tempLastPlayed = gmi.GetLastPlayedHeatmap(dd);
                    if (tempLastPlayed > lastPlayed)
                    {
                        lastPlayed = tempLastPlayed;
                    }
                }
                else if (gmi.Game == gi)
                {
                    return gmi.GetLastPlayedHeatmap(dd);
                }
            }

            return lastPlayed;
        }

        //-----------------------------------------------------------------
        public double GetHoursPlayedHeatmap(GameItem gi, DeviceDescriptor dd, HistoryTypes history)
        {
            // Same summing rule as GetHoursPlayedMouseMap, with dd and history passed to each
            // item.
            double totalhrs = 0;
            double tempTotalhrs = 0;
            bool isAllGames = gi.IsAllGames;

            foreach (GameMapsItem gmi in _AllGameMaps)
            {
                if (isAllGames)
                {
                    tempTotalhrs = gmi.GetHoursPlayedHeatmap(dd, history);
                    if (tempTotalhrs > 0)
                    {
                        totalhrs += tempTotalhrs;
                    }
                }
                else if (gmi.Game == gi)
                {
                    return gmi.GetHoursPlayedHeatmap(dd, history);
                }
            }

            return totalhrs;
        }

        //-----------------------------------------------------------------
        public string GetOfflineUserFolder()
        {
            return UserManager.GetOfflineUserFolder();
        }
        
        //-----------------------------------------------------------------
        public event EventHandler OnSystemOfUnitsChange;

        //-----------------------------------------------------------------
        public void GenerateDummyData()
        {
        }


        //-----------------------------------------------------------------
        public GameItem AddGame(String path)
        {
            // _GameManager.AddGame returning null leaves both lists unchanged, and null is
            // returned to the caller.
            GameItem newGi = _GameManager.AddGame(path);
            if (newGi != null)
            {
                // See if we have an existing entry by the same name
                GameItem existingGi = null;

                // Display names are compared ignoring case, and only the first game with the same
                // name is replaced.
                foreach (GameItem gi in _ActiveGamesList)
                {
                    if (String.Compare(gi.DisplayName, newGi.DisplayName, true) == 0)
                    {
                        existingGi = gi;
                        break;
                    }
                }

                // Remove it.  Seems we cant handle multiple games of the same name, even when they have different register keys.
                if (existingGi != null)
                {
                    // The old game is removed from the list, deleted from _GameManager and has its
                    // files purged before the new game is added.
                    ZallaRio.WriteLine("Replacing existing game with re-added one: " + existingGi.DisplayName);
                    _ActiveGamesList.Remove(existingGi);
                    _GameManager.DeleteGame(existingGi);
                    PurgeGame(existingGi);
                }

                _ActiveGamesList.Add(newGi);
                // The new game gets a new GameSettings object rather than one loaded with
                // LoadSettings.
                newGi.GameUiSettingsPath = SafeFileName.GenerateUiSettingsFilename(newGi.GeneratedStatsFileName);
                newGi.GameSettings = new GameSettings();

                // A map item is added at once so map queries find the new game before the next
                // scan; its mouse-map XML path uses the safe-file form of the display name.
                GameMapsItem gmi = new GameMapsItem(_AppDir, UserManager.GetHeatMapsFolder(), UserManager.GetMouseMapsFolder(), _HeatmapCacheFolderPath, _MouseMapCacheFolderPath, newGi.GeneratedStatsFileName);
                gmi.Game = newGi;

                string xmlFilePath = Path.Combine(UserManager.GetMouseMapsFolder(), SafeFileName.GenerateSafeFilename(newGi.DisplayName) + ".xml");
                gmi.MouseMapXmlPath = xmlFilePath;

                xmlFilePath = Path.Combine(UserManager.GetHeatMapsFolder(), SafeFileName.GenerateSafeFilename(newGi.DisplayName) + ".xml");                
                _AllGameMaps.Add(gmi);

                ZallaRio.WriteLine("Added new game: " + newGi.DisplayName);
            }
            else
            {
                ZallaRio.WriteLine("ERROR: Could not add new game: " + path);
            }

            return newGi;
        }

        //-----------------------------------------------------------------
        public bool DeleteGame(GameIdentifier gid)
        {
            // Returns true as soon as the first game with an equal GameId is deleted and purged,
            // false for a null id or no match.
            if (gid == null)
            {
                return false;
            }

            foreach (GameItem gi in _ActiveGamesList)
            {
                if (gi.GameId.Equals(gid))
                {
                    ZallaRio.WriteLine("Delete game: " + gi.DisplayName);
                    _GameManager.DeleteGame(gi);
                    PurgeGame(gi);
                    return true;
                }
            }
            return false;
        }

        //-----------------------------------------------------------------
        private string[] FindFiles(string folderpath, string searchPattern, SearchOption searchOption)
        {
            // Gives null rather than an empty array when the folder is missing or the search
            // throws, and DeleteFiles treats null as nothing to delete.
            if (Directory.Exists(folderpath))
            {
                try
                {
                    return Directory.GetFiles(folderpath, searchPattern, searchOption);
                }
                catch (Exception)
                {
                    ZallaRio.WriteLine("ERROR: FindFiles failed");
                }
            }

            return null;
        }

        //-----------------------------------------------------------------
        private void PurgeGame(GameItem gi)
        {
            // Each search uses an exact file name as its pattern: a stats name of game1 looks for
            // game1.xml, game1.png, and game1 plus TODAYSUFFIX plus .dat across each folder tree.
            string gameexe = gi.GeneratedStatsFileName + ".xml";

            // record the deleted game in the analytics settings so its data gets purged
            RegistryManager.WriteAnalyticsSettings(RegistryDefinitions.DELETEDGAME, gameexe);

            // notify to any registered that a game has been deleted
            RzConfiguratorMessenger.ZenmeMexDeleteGameData();

            // purge stats files
            string[] statsfilesfullregpath = FindFiles(UserManager.GetStatsFolder(), gameexe, SearchOption.AllDirectories);
            // Settings files are searched for by the same .xml name as the stats files.
            string[] uisettingsfullregpath = FindFiles(UserManager.GetGameSettingsFolder(), gameexe, SearchOption.AllDirectories);
            string[] gameartfullregpath = FindFiles(UserManager.GetGameCustomArtFolder(), gi.GeneratedStatsFileName + ".png", SearchOption.AllDirectories);

            // Clean up files for the current system user
            string[] heatmapdatfile = FindFiles(UserManager.GetHeatMapsFolder(), gi.GeneratedStatsFileName + FileDefinitions.TODAYSUFFIX + ".dat", SearchOption.AllDirectories);
            string[] mousemapdatfile = FindFiles(UserManager.GetMouseMapsFolder(), gi.GeneratedStatsFileName + FileDefinitions.TODAYSUFFIX + ".dat", SearchOption.AllDirectories);

            // Each group of files is deleted separately, and a file that fails is written out
            // while the rest continue.
            List<string> deletedfiles = new List<string>();
            DeleteFiles(statsfilesfullregpath, deletedfiles);
            DeleteFiles(uisettingsfullregpath, deletedfiles);
            DeleteFiles(gameartfullregpath, deletedfiles);
            // heat/mousemap file doesn't actually get purged here, but if it does exist it will at least get cleaned up and re-generated
            DeleteFiles(heatmapdatfile, deletedfiles);
            DeleteFiles(mousemapdatfile, deletedfiles);
        }

        //-----------------------------------------------------------------
        private static void DeleteFiles(string[] files, List<string> deletefiles)
        {
            if (files == null)
            {
                return;
            }

            foreach (string fullfilepath in files)
            {
                // Each delete has its own try, and only paths deleted without an exception are
                // added to deletefiles.
                try
                {
                    File.Delete(fullfilepath);

                    // deletefiles may be null, in which case files are deleted without being
                    // recorded.
                    if (deletefiles != null)
                    {
                        deletefiles.Add(fullfilepath);
                    }
                }
                catch (Exception ex)
                {
                    ZallaRio.WriteLine("ERROR: Could not delete file: " + fullfilepath + " : " + ex.Message);
                }
            }
        }
    }
}
