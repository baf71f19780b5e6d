/*
 * Hosts the main window of a statistics viewer: it builds the game selector list, switches the tab
 * views and drives loading, reloading and deleting of data on BackgroundWorkers. The constructor
 * registers the child views and reads settings and the command line; winMain_Loaded restores the
 * window geometry and starts the first load through InitializeSynapseData. Each worker runs
 * FrontEndManager calls off the UI thread, and its completion handler calls RefreshDataDisplay and
 * SetBusy(false, false) to rebuild the list and re-enable the UI. Window messages hooked in
 * WndProc trigger reloads, language changes or shutdown. Sharing requests go to the active tab
 * view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.IO;
using System.Text;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;

using ZenmeMex.UserControls;
using ZenmeMex.Views;
using Ixtelin.DataTracking.FrontEnd;
using Ixtelin.DataTracking.Logs;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.Stats.IPCManager;
using Ixtelin.Wpf.Localization;
using Ixtelin.Sharing.UI;
using Ixtelin.Sharing.UI.Wpf;

namespace ZenmeMex
{
    /// <summary>
    /// The main window..
    /// </summary>
    public partial class MainWindow : Window, IRzViewHost
    {

        #region Data
        /// <summary>
        /// Shared data model for every view; the workers call into it off the UI thread and the
        /// completion handlers then read it on the UI thread.
        /// </summary>
        private FrontEndManager _TheManager = new FrontEndManager();
        /// <summary>
        /// Single reused worker for the full load. Its handlers are attached in
        /// InitializeSynapseData and removed again in worker_CompletedLoadData.
        /// </summary>
        private readonly BackgroundWorker _Worker = new BackgroundWorker();
        private RzSharingManager _SharingManager;
        private RzGameDbFactory _GameDbFactory;

        /// <summary>
        /// Stays true until the first full load completes, so the enable-tracking message is
        /// offered at most once per run.
        /// </summary>
        private bool _IsFirstDataLoad = true;
        private RzProductImageManager _ProductImageManager;
       
        /// <summary>
        /// Created anew for each reload and set back to null on completion, so a non-null, busy
        /// value means a reload is running.
        /// </summary>
        private BackgroundWorker _WorkerReload;
        private BackgroundWorker _WorkerDelete;
       
        /// <summary>
        /// Passes the target to worker_DeleteData, which has no argument of its own. It is set
        /// before the worker starts.
        /// </summary>
        private GameIdentifier _GameToDelete = null;
        private bool _HasNoDevice = false;

        /// <summary>
        /// Mirrors the selector controls placed in rzGamesList.Items. UpdateLanguage reads its last
        /// entry to find the all-games item.
        /// </summary>
        private List<RzGameSelectorItemControl> _GameSelectorItems = new List<RzGameSelectorItemControl>();
        /// <summary>
        /// Currently highlighted selector. It is the source of ActiveGameId and the item that
        /// UpdateGameArt changes.
        /// </summary>
        private RzGameSelectorItemControl _ActiveGameSelectorItem = null;

        /// <summary>
        /// The four tab views that are switched on game selection, language change, demo mode and
        /// tab activation.
        /// </summary>
        private List<IRzView> _AvailableTabViews = new List<IRzView>();
        private List<IRzSettings> _AvailableSettingsViews = new List<IRzSettings>();
        /// <summary>
        /// The XAML margin of gridNoDevice, captured once in the constructor. It is the basis for
        /// the margin used when the game list is expanded.
        /// </summary>
        private static Thickness _BaseMargin;

        /// <summary>
        /// Target of share requests. It is null until a tab selection is handled, and a null value
        /// makes sharing a no-op.
        /// </summary>
        private IRzView _ActiveView;

        private RzSynapseMonitor _SynapseMonitor = new RzSynapseMonitor();

        /// <summary>
        /// Size restored by Ctrl-releasing the resize grip.
        /// </summary>
        public static double _DefaultWindowWidth = 1366.0;
        public static double _DefaultWindowHeight = 768.0;
        /// <summary>
        /// Left offset in pixels added to the no-device panel while the game list is expanded.
        /// </summary>
        private static readonly double _GameListCollapseWidth = 133.0;

        #endregion


        #region Constructor

        public MainWindow()
        {
            InitializeComponent();

            ZallaRio.WriteLine("Display version: " + Properties.Settings.Default.DisplayVersion);
            ZallaRio.WriteLine("Assembly version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
 
            // Created before the views are wired, because each view receives this window as its
            // host and reaches the managers through it.
            _ProductImageManager = new RzProductImageManager(this);

            // initialize view lists
            _AvailableTabViews.Add(rzViewStats);
            // The views are registered before UpdateLanguage runs, because UpdateLanguage iterates
            // this list.
            _AvailableTabViews.Add(rzViewHeatmap);
            _AvailableTabViews.Add(rzViewMousemap);
            _AvailableTabViews.Add(rzViewKeyStrokesmap);

            _AvailableSettingsViews.Add(rzViewHeatmapSettings);
            _AvailableSettingsViews.Add(rzViewMousemapSettings);
            _AvailableSettingsViews.Add(rzViewKeystrokesSettings);

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                AnalyticsSettings.Initialize();
            }
            
            UpdateLanguage();

            foreach (IRzView view in _AvailableTabViews)
            {
                view.UpdateLanguage();
                view.SetReferenceView(this);
            }

            // Each settings panel is tied to the map view it edits. The panels set up below are
            // only given this host.
            rzViewHeatmapSettings.SetReferenceView(rzViewHeatmap, this);
            rzViewMousemapSettings.SetReferenceView(rzViewMousemap, this);
            rzViewKeystrokesSettings.SetReferenceView(rzViewKeyStrokesmap, this);

            // These panels get no reference view, only this window as host.
            rzViewSettings.SetReferenceView(null, this);
            rzViewAddGames.SetReferenceView(null, this);
            rzViewEditGame.SetReferenceView(null, this);
            rzViewEnableMessage.SetReferenceView(null, this);

            // Sharing stays off until a view calls EnableSharing(true).
            rzShareComboBox.IsEnabled = false;
            // Captured before any margin animation runs, so it holds the layout value from XAML.
            _BaseMargin = gridNoDevice.Margin;

            // Create monitor to check if Synapse is closed
            // Monitor can be disabled by setting NoSynapseCheck
            if (!(ZenmeMex.Properties.Settings.Default.NoSynapseCheck))
            {
                // The monitor's end event closes the window through OnConfiguratorEnd. It is
                // skipped entirely when the NoSynapseCheck setting is true.
                _SynapseMonitor.OnRzSynapseEnd += new EventHandler(OnConfiguratorEnd);
                _SynapseMonitor.StartMonitoring(Application.Current.Dispatcher);
            }

            GameManager.SkipGSS = ZenmeMex.Properties.Settings.Default.SkipGSS;

            if (ZenmeMex.Properties.Settings.Default.ShowFeedbackOnBeta)
                btnFeedback.Visibility = Visibility.Visible;

            // The shortcut to the tracking settings is shown only while analytics is disabled.
            EnableSettingShortcut( !(AnalyticsSettings.IsAnalyticsEnabled()));

            RzGameSelectorItemControl.AllGamesIconCachePath =Path.Combine(
                                                                            AppDomain.CurrentDomain.BaseDirectory, 
                                                                            FileDefinitions.RESOURCESFOLDERNAME,
                                                                            FileDefinitions.TEMPFOLDERNAME, 
                                                                            FileDefinitions.IMAGESFOLDERNAME,
                                                                            "user.png" );


            // Show china weibos only if china culture
            ShowChinaSocial();

            _SharingManager = new RzSharingManager(this);
            _GameDbFactory = new RzGameDbFactory(this);

            // Runs before the window loads, so SkipDataLoading is already set when winMain_Loaded
            // starts worker_LoadData.
            ParseCommandLine();

            ZallaRio.WriteLine("Completed window initialization.");
        }

        /// <summary>
        /// Shows the two extra share targets and their settings connections only when the setting
        /// is on and the UI culture tag is zh-CN or zh-TW (case-insensitive). In every other case
        /// it collapses them.
        /// </summary>
        private void ShowChinaSocial()
        {
            if (ZenmeMex.Properties.Settings.Default.ShowChinaSocial)
            {
                if ((string.Compare(LocalizationManager.UICulture.IetfLanguageTag, "zh-CN", true) == 0) ||
                   (string.Compare(LocalizationManager.UICulture.IetfLanguageTag, "zh-TW", true) == 0))
                {
                    rzShareComboBox.RzItemSinaWeibo.Visibility = Visibility.Visible;
                    rzShareComboBox.RzItemTencent.Visibility = Visibility.Visible;
                    rzViewSettings.rzConnectionSinaWeibo.Visibility = Visibility.Visible;
                    rzViewSettings.rzConnectionTencentWeibo.Visibility = Visibility.Visible;
                    // Returns early so the collapse block below does not undo the Visible
                    // settings.
                    return;                  
                }
            }
            
            rzShareComboBox.RzItemSinaWeibo.Visibility = Visibility.Collapsed;
            rzShareComboBox.RzItemTencent.Visibility = Visibility.Collapsed;
            rzViewSettings.rzConnectionSinaWeibo.Visibility = Visibility.Collapsed;
            rzViewSettings.rzConnectionTencentWeibo.Visibility = Visibility.Collapsed;
        }

        #endregion


        #region IRzViewHost Interface

        /// <summary>
        /// Setting this property also refreshes the share and no-device panels and the demo mode of
        /// the views. RefreshDataDisplay writes the field directly and then calls
        /// AdjustUIBasedOnNoDevice itself.
        /// </summary>
        public bool HasNoDevice
        {
            get { return _HasNoDevice; }
            set
            {
                _HasNoDevice = value;
                AdjustUIBasedOnNoDevice();
            }
        }

        public FrontEndManager TheManager
        {
            get { return _TheManager; }
        }

        /// <summary>
        /// Access to sharing manager.
        /// </summary>
        public RzSharingManager SharingManager
        {
            get { return _SharingManager; }
        }

        /// <summary>
        /// Access to Product Image Manager.
        /// </summary>
        public RzProductImageManager ProductImageManager
        {
            get { return _ProductImageManager; }
        }

        /// <summary>
        /// Access to Game database manager.
        /// </summary>
        public RzGameDbFactory GameDbFactory
        {
            get { return _GameDbFactory; }
        }

        public bool IsGameListExpanded
        { 
            // True only for the Expanded mode. Any other mode of the list counts as not expanded.
            get { return rzGamesList.Mode == RzExpandingViewerControl.ExpandingViewerMode.Expanded; }
        }

        public Window GetWindow()
        {
            return this;
        }

        /// <summary>
        /// Returns null while no selector is active, for example before the first PopulateGameList.
        /// </summary>
        public GameIdentifier ActiveGameId
        {
            get
            {
                if (_ActiveGameSelectorItem != null)
                {
                    return _ActiveGameSelectorItem.GameId;
                }
                return null;
            }
        }

        /// <summary>
        /// Re-reads the art path for the active game after an edit. The all-games entry and unknown
        /// games keep their current path and only redraw.
        /// </summary>
        public void UpdateGameArt()
        {
            if (_ActiveGameSelectorItem != null)
            {
                // the edited art is the custom one, or the default again after an undo (as AddGameSelector picks it)
                GameItem game = _TheManager.GetGameItem(_ActiveGameSelectorItem.GameId);
                if ((game != null) && !(game.IsAllGames))
                {
                    // Custom art wins when it is in use; otherwise the default path is used.
                    _ActiveGameSelectorItem.GameArtPath = game.IsUsingCustomArt ? game.CustomAvatarPath : game.DefaultAvatarPath;
                }
                _ActiveGameSelectorItem.UpdateGameArt();
            }
        }

        
        /// <summary>
        /// Rebuilds the list from _TheManager.ActiveGameList and selects its first item again.
        /// </summary>
        public void UpdateGameList()
        {
            PopulateGameList();
        }

        public void EnableSharing(bool enable)
        {
            // Writes only on a real change, so repeated calls with the same value leave the
            // control alone.
            if (rzShareComboBox.IsEnabled != enable)
            {
                rzShareComboBox.IsEnabled = enable;
            }
        }

        #endregion


        #region Game List Management

        /// <summary>
        /// Adds the file through the manager and inserts a sorted selector. Nothing happens when
        /// the manager returns null.
        /// </summary>
        public void AddGame(string filepath)
        {
            GameItem gameitem = _TheManager.AddGame(filepath);
            if (gameitem != null)
            {
                AddGameSelector(gameitem, true);
            }
        }

        /// <summary>
        /// Shows the busy overlay and starts a background delete. The worker completion refreshes
        /// the list and clears the busy state.
        /// </summary>
        public void DeleteGame(GameIdentifier gid)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            SetBusy(true, true);

            _GameToDelete = gid;
            try
            {
                // A new worker is created only when none is running; otherwise this request does
                // not start a second delete.
                if ((_WorkerDelete == null) || !(_WorkerDelete.IsBusy))
                {
                    _WorkerDelete = new System.ComponentModel.BackgroundWorker();
                    _WorkerDelete.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DeleteData);
                    _WorkerDelete.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_CompletedDeleteData);
                    _WorkerDelete.RunWorkerAsync();
                }
            }
            finally
            {
                // The wait cursor covers only the setup above. The overlay set by SetBusy remains
                // until the completion handler runs.
                Mouse.OverrideCursor = null;
            }
        }

        #endregion


        #region Busy Handling

        /// <summary>
        /// Helper to determine if app is busy.
        /// </summary>
        public void SetBusy(bool busy, bool showloading)
        {
            // Always applies the enable/disable part first; the overlay below is added only when
            // showloading is true.
            SetBusy(busy);

            if (showloading)
            {

                // Make background Blur
                BlurEffect effect = new BlurEffect();
                // Blurs the main grid behind the busy overlay. SetBusy(false) removes the effect
                // again.
                effect.Radius = 10;
                gridMain.Effect = effect;
                rzGamesList.CloseContents();
                gridBusy.IsEnabled = true;
                gridBusy.Visibility = Visibility.Visible;
            } 
        }

        /// <summary>
        /// busy=true disables the tabs, game list and system menu and locks resizing. busy=false
        /// reverses this, removes any blur and overlay, and refreshes the views that depend on the
        /// unit system.
        /// </summary>
        public void SetBusy(bool busy)
        {
            if (busy)
            {
                tabCtrlMain.IsEnabled = false;
                rzGamesList.IsEnabled = false;
                gridSystemMenu.IsEnabled = false;
                ResizeMode = System.Windows.ResizeMode.NoResize;
            }
            else
            {
                gridMain.Effect = null;

                // The game list is reopened only if the overlay was shown, matching the
                // CloseContents call in the overload above.
                if (gridBusy.Visibility == Visibility.Visible)
                {
                    gridBusy.Visibility = Visibility.Collapsed;
                    gridBusy.IsEnabled = false;
                    rzGamesList.OpenContents();
                }

                tabCtrlMain.IsEnabled = true;
                rzGamesList.IsEnabled = true;
                gridSystemMenu.IsEnabled = true;
                ResizeMode = System.Windows.ResizeMode.CanResize;

                // Unit settings can change while the UI is busy, so these two views re-check them
                // each time busy ends.
                rzViewStats.RefreshIfSystemOfUnitChanged();
                rzViewKeyStrokesmap.RefreshIfSystemOfUnitChanged();

            }
        }

        #endregion


        #region Initialization

        /// <summary>
        /// Function to call when the Synapse window is open, and any calls to communicate with the Stats app
        /// All processing here cannot be interrupted, so call this function only after all child objects have been initialized.
        /// </summary>
        private void InitializeSynapseData()
        {
            // Have to do this async, for several reasons:
            // 1. Synapse call may fail and hang. Need to be able to stop calling Synapse.
            // 2. Synapse's CLI may recognize games in the Stats app as being launched games, and give the users a nag screen
            // 3. Synapse Integration may not have completed in time, causing items in Stats list to be incompletely updated


            if (_Worker.IsBusy || ((_WorkerReload != null) && _WorkerReload.IsBusy)) { return; }

            // Returns without doing anything while the load worker or a reload is running, so plug
            // events arriving close together do not start a second load.
            Mouse.OverrideCursor = Cursors.Wait;
            SetBusy(true, true);

            RzUiHelper.UpdateUserNickName();

            // Create device descriptor for all-device selector
            DeviceDescriptor ddAll = DeviceDescriptor.GetAllDevicesDescriptor();
            // The shared descriptors get localized names on the UI thread before the worker loads
            // data that refers to them.
            ddAll.Name = LocalizationManager.ResourceManager.GetString("ALL");

            // Create device descriptor for exclusive "others" device selector
            ddAll = DeviceDescriptor.GetOtherDevicesDescriptor();
            // The same local variable is reused; this second descriptor is the separate "others"
            // entry.
            ddAll.Name = LocalizationManager.ResourceManager.GetString("OTHERS");

            // Create game descriptor for game all-game selector
            GameItem allGamesItem = GameItem.GetGameItemForAllGames();
            allGamesItem.DisplayName = LocalizationManager.ResourceManager.GetString("ALL_GAMES");

            try
            {
                // _Worker is reused across loads, so these handlers are removed in
                // worker_CompletedLoadData. Without that, each later load would run the handlers
                // once more per earlier subscription.
                _Worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_LoadData);
                _Worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_CompletedLoadData);
                _Worker.RunWorkerAsync();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion


        #region Data Loading

        /// <summary>
        /// Starts a partial reload with the overlay shown. It does not start while the full load or
        /// another reload is running.
        /// </summary>
        private void ReloadData()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            SetBusy(true, true);

            try
            {
                if (((_WorkerReload == null) || !(_WorkerReload.IsBusy)) && !(_Worker.IsBusy))
                {
                    _WorkerReload = new System.ComponentModel.BackgroundWorker();
                    _WorkerReload.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_ReloadData);
                    _WorkerReload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_CompletedReloadData);
                    _WorkerReload.RunWorkerAsync();
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Called on the UI thread after every worker finishes. It expands the game list, sets
        /// no-device mode from the device count (0 devices means no device), syncs the settings
        /// toggles and rebuilds the game list.
        /// </summary>
        private void RefreshDataDisplay()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            rzGamesList.Mode = RzExpandingViewerControl.ExpandingViewerMode.Expanded;
            _HasNoDevice = (_TheManager.Devices.Count == 0);
            AdjustUIBasedOnNoDevice();
            PopulateUserSettings();
            PopulateGameList();

            Mouse.OverrideCursor = null;
        }
        #endregion


        #region Data Loading Workers
        /// <summary>
        /// Runs on the worker thread. The manager must be initialized and loaded before its offline
        /// user folder is handed to the sharing manager.
        /// </summary>
        private void worker_LoadData(object sender, DoWorkEventArgs e)
        {
            _TheManager.Initialize();
            _TheManager.Load();
            _SharingManager.Initialize(_TheManager.GetOfflineUserFolder());
        }

        /// <summary>
        /// Waits 750 ms, rescans and reloads the game and display data, then waits 500 ms. A
        /// failure is only logged, so the completion handler still refreshes the UI with whatever
        /// data is loaded.
        /// </summary>
        private void worker_ReloadData(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(750);
            try
            {
                GC.Collect();
                _TheManager.GssRescan();
                _TheManager.LoadGameData();
                _TheManager.LoadDisplayData();
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("Failed to ReloadData: " + ex.Message);
            }
            Thread.Sleep(500);
        }

        /// <summary>
        /// Deletes the game stored in _GameToDelete after a 100 ms pause, then reloads the game and
        /// display data so the list no longer contains it.
        /// </summary>
        private void worker_DeleteData(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(100);
            _TheManager.DeleteGame(_GameToDelete);

            _TheManager.LoadGameData();
            _TheManager.LoadDisplayData();
        }

        /// <summary>
        /// Raised on the UI thread. It detaches the handlers so _Worker can be reused, refreshes
        /// the display and clears the busy state.
        /// </summary>
        private void worker_CompletedLoadData(object sender, RunWorkerCompletedEventArgs e)
        {
            _Worker.DoWork -= new System.ComponentModel.DoWorkEventHandler(worker_LoadData);
            _Worker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(worker_CompletedLoadData);

            RefreshDataDisplay();

            SetBusy(false, false);

            if (_IsFirstDataLoad)
            {
                _IsFirstDataLoad = false;
                // Only on the first completed load with analytics off is the enable message shown.
                if (!AnalyticsSettings.IsAnalyticsEnabled())
                    rzViewEnableMessage.Show();
            }
        }

        private void worker_CompletedReloadData(object sender, RunWorkerCompletedEventArgs e)
        {
            _WorkerReload.DoWork -= new System.ComponentModel.DoWorkEventHandler(worker_ReloadData);
            _WorkerReload.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(worker_CompletedReloadData);

            // Clearing the field lets the next ReloadData or InitializeSynapseData check see that
            // no reload is running.
            _WorkerReload = null;

            RefreshDataDisplay();
            SetBusy(false, false);
        }

        private void worker_CompletedDeleteData(object sender, RunWorkerCompletedEventArgs e)
        {
            _WorkerDelete.DoWork -= new System.ComponentModel.DoWorkEventHandler(worker_DeleteData);
            _WorkerDelete.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(worker_CompletedDeleteData);

            // Dropping the finished worker lets the next DeleteGame create a fresh one.
            _WorkerDelete = null;

            RefreshDataDisplay();
            SetBusy(false, false);
        }
        #endregion


        #region UI Updates

        /// <summary>
        /// Each pair of toggles is set as opposites of one source value. The Off/Imperial button
        /// reads back the value just assigned to its partner, so it is never null here.
        /// </summary>
        private void PopulateUserSettings()
        {
            rzViewSettings.btnDataTrackingOn.IsChecked = AnalyticsSettings.IsAnalyticsEnabled();
            rzViewSettings.btnDataTrackingOff.IsChecked = ! rzViewSettings.btnDataTrackingOn.IsChecked.Value;

            rzViewSettings.btnUnitMetric.IsChecked = _TheManager.IsMetric;
            rzViewSettings.btnUnitImperial.IsChecked = ! rzViewSettings.btnUnitMetric.IsChecked.Value;
        }

        void rzGameSelectorItem_Click(object sender, EventArgs e)
        {
            SelectGame(sender as RzGameSelectorItemControl);
        }

        void rzgameAddItem_Click(object sender, EventArgs e)
        { }

        /// <summary>
        /// Returns early when the item is already active. Otherwise the old item is returned to its
        /// previous mode, the new one is marked Active and all four views are told to reload for
        /// it. A null item clears the highlight and still notifies the views.
        /// </summary>
        private void SelectGame(RzGameSelectorItemControl item)
        {
            // no change
            if (item == _ActiveGameSelectorItem) { return; }

            if (_ActiveGameSelectorItem != null)
            {
                _ActiveGameSelectorItem.Mode = RzGameSelectorItemControl.RzGameSelectorMode.LastMode;
            }

            _ActiveGameSelectorItem = item;
            if (_ActiveGameSelectorItem != null)
            {
                _ActiveGameSelectorItem.Mode = RzGameSelectorItemControl.RzGameSelectorMode.Active;
            }

            UpdatePage_StatsOverview();
            UpdatePage_Mousemap();
            UpdatePage_Heatmap();
            UpdatePage_KeyStrokesmap();
           
        }

        /// <summary>
        /// Clears and refills the list in the order of ActiveGameList, then selects the first
        /// entry. After ClearGamesList, the active field still points to a removed control, so
        /// SelectGame does not treat the first new item as unchanged.
        /// </summary>
        private void PopulateGameList()
        {

            ClearGamesList();

            foreach (GameItem gameitem in _TheManager.ActiveGameList)
            {
                AddGameSelector(gameitem, false);
            }

            if (rzGamesList.Items.Count > 0)
            {
                SelectGame(rzGamesList.Items[0] as RzGameSelectorItemControl);
            }
        }

        /// <summary>
        /// Builds a selector control for a game and places it in the list. Art is chosen in this
        /// order: custom art, then the default avatar if available, then the game database item.
        /// The control is subscribed to that item's download completion and uses the default path
        /// right away if the download is already complete.
        /// </summary>
        private RzGameSelectorItemControl AddGameSelector(GameItem game, bool sort)
        {
            RzGameSelectorItemControl newitem = new RzGameSelectorItemControl();
            newitem.Mode = RzGameSelectorItemControl.RzGameSelectorMode.Normal;
            newitem.Click += new EventHandler(rzGameSelectorItem_Click);
            newitem.Title = game.DisplayName.ToUpper();
            newitem.GameId = new GameIdentifier(game.DisplayName, game.EntryGuid);
            // A game whose LatestUpdatedStats is still DateTime.MinValue counts as having no data,
            // which affects the sorted insert below.
            newitem.HasGameData = (game.LatestUpdatedStats != DateTime.MinValue);
            // Records the list count at creation. In a sorted insert this can differ from the
            // final position.
            newitem.OrderIndex = rzGamesList.Items.Count;

            if (game.IsAllGames)
            {
                newitem.IsAllGames = true;
                newitem.GameIconPath = game.UserAvatarForAllGames;
            }
            else
            {
                newitem.IsAllGames = false;
                newitem.GameIconPath = game.DisplayIconPath;

                if (game.IsUsingCustomArt)
                {
                    newitem.GameArtPath = game.CustomAvatarPath;
                }
                else if (game.IsDefaultAvatarAvailable)
                {
                    newitem.GameArtPath = game.DefaultAvatarPath;
                }
                else
                {
                    GameDbItem item = _GameDbFactory.GetDbItem(game);
                    item.ItemDownloadCompleted += new GameDbItemDownloadCompletedDelegate(newitem.OnItemDownloadCompleted);
                    if (item.IsCompleted)
                    {
                        newitem.GameArtPath = game.DefaultAvatarPath;
                    }
                }
            }

            if (sort)
            {
                // The loop stops at the first non-all-games item without data whose title sorts
                // after the new one (case-insensitive). Example: with [HALO (data), ZULU (no
                // data), ALL GAMES], adding MIKE passes index 0 and stops at ZULU, so MIKE is
                // inserted at 1.
                int index = 0;
                foreach (UIElement uie in rzGamesList.Items)
                {
                    RzGameSelectorItemControl i = uie as RzGameSelectorItemControl;
                    if ((i != null) && !(i.IsAllGames) && !(i.HasGameData) &&
                        (String.Compare(i.Title, newitem.Title, true) > 0))
                    {
                        break;
                    }
                    index++;
                }

                // If no item matched, the index is clamped to Count-1, so the new item goes just
                // before the current last entry instead of after it. For a three-item list, index
                // 3 becomes 2.
                index = (index >= rzGamesList.Items.Count) ? (rzGamesList.Items.Count - 1) : index;
                rzGamesList.Items.Insert(index, newitem);
            }
            else
            {
                rzGamesList.Items.Add(newitem);
            }

            _GameSelectorItems.Add(newitem);

            return newitem;
        }

        private void ClearGamesList()
        {
            rzGamesList.Items.Clear();
            _GameSelectorItems.Clear();
        }
        #endregion


        #region Window events

        /// <summary>
        /// Publishes the monitor DPI, restores or centers the window and starts the first data
        /// load. It ends by releasing the size set in XAML.
        /// </summary>
        private void winMain_Loaded(object sender, RoutedEventArgs e)
        {
            PresentationSource source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                // Set up DPI info for use by other controls
                double dpix = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                // M11/M22 are the device scale factors, so a 1.25 scale gives 96 × 1.25 = 120 DPI.
                double dpiy = 96.0 * source.CompositionTarget.TransformToDevice.M22;
                RzUiHelper.AdjustExpandedSizeMargins((double)dpix, (double)dpiy);
            }

            // A stored width of 0 is treated as the first run, and the window is centered.
            if (ZenmeMex.Properties.Settings.Default.WindowWidth == 0.0)
            {
                // first time run
                CenterWindowToScreen();
            }
            else
            {
                // restore previous window size
                ZallaRio.WriteLine("Loading window position and size.");

                // The saved geometry is discarded if the position lies off the primary screen or
                // the size reaches the maximized screen size, for example after the display
                // resolution changed.
                if ((ZenmeMex.Properties.Settings.Default.WindowLeft >= SystemParameters.PrimaryScreenWidth) ||
                    (ZenmeMex.Properties.Settings.Default.WindowTop >= SystemParameters.PrimaryScreenHeight) ||
                    (ZenmeMex.Properties.Settings.Default.WindowWidth >= SystemParameters.MaximizedPrimaryScreenWidth) ||
                    (ZenmeMex.Properties.Settings.Default.WindowHeight >= SystemParameters.MaximizedPrimaryScreenHeight))
                {
                    ZallaRio.WriteLine("Screen dimensions have changed. Adjusting to current one.");
                    CenterWindowToScreen();
                }
                else
                {
                    WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    Left = ZenmeMex.Properties.Settings.Default.WindowLeft;
                    Top = ZenmeMex.Properties.Settings.Default.WindowTop;
                    
                    // define minimum size
                    if ((ZenmeMex.Properties.Settings.Default.WindowWidth >= MinWidth) &&
                        (ZenmeMex.Properties.Settings.Default.WindowHeight >= MinHeight))
                    {
                        // A saved size below MinWidth or MinHeight is ignored; the window is still
                        // placed at the saved position with its XAML size.
                        Width = ZenmeMex.Properties.Settings.Default.WindowWidth;
                        Height = ZenmeMex.Properties.Settings.Default.WindowHeight;
                    }
                }

            }
            
            InitializeSynapseData();

            //clear this before a final set of values
            ClearValue(Window.SizeToContentProperty);
            // Clearing SizeToContent and making the grid size auto lets the grid follow the window
            // size from now on. CenterWindowToScreen reads the grid's fixed size, so this has to
            // come after it.
            gridWindow.Width = Double.NaN;
            gridWindow.Height = Double.NaN;
            
        }

        /// <summary>
        /// Shrinks an over-tall window to the maximized height while keeping the grid's aspect
        /// ratio, then centers it. Example: with a 1366×768 grid and a maximized height of 860,
        /// Width becomes 860 × 1366/768 ≈ 1529.7.
        /// </summary>
        private void CenterWindowToScreen()
        {
            if (Height > SystemParameters.MaximizedPrimaryScreenHeight)
            {
                double aspectratio = gridWindow.Width / gridWindow.Height;
                Height = SystemParameters.MaximizedPrimaryScreenHeight;
                Width = Height * aspectratio;
            }

            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.MaximizedPrimaryScreenHeight - Height) / 2;
        }

        private void winMain_StateChanged(object sender, EventArgs e)
        {
            // A maximized state is always turned back to Normal as soon as it is entered.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
        }

        private void winMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {}

        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Example: dragging 20 px right on a 1366-wide window targets 1386. The drag is
            // applied only if both sizes stay at or above the minimum and the height is at most
            // the maximized screen height.
            double targetwidth = ActualWidth + e.HorizontalChange; 
            double targetheight = ActualHeight + e.VerticalChange;

            if ((targetwidth >= MinWidth) && (targetheight >= MinHeight) && 
                (targetheight <= SystemParameters.MaximizedPrimaryScreenHeight))
            {
                viewMain.Width = targetwidth;
                viewMain.Height = targetheight;
                viewMain.UpdateLayout();
                // The window takes the size of viewMain after layout, so it matches what the
                // content actually took.
                Width = viewMain.ActualWidth;
                Height = viewMain.ActualHeight;

            }
        }

        /// <summary>
        /// Saves position and size to the user settings that winMain_Loaded reads on the next
        /// start.
        /// </summary>
        private void winMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ZallaRio.WriteLine("Closing down window..");

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                AnalyticsSettings.Deinitialize();
            }
            
            ZenmeMex.Properties.Settings.Default.WindowLeft = Left;
            ZenmeMex.Properties.Settings.Default.WindowTop = Top;
            ZenmeMex.Properties.Settings.Default.WindowWidth = Width;
            ZenmeMex.Properties.Settings.Default.WindowHeight = Height;
            ZenmeMex.Properties.Settings.Default.Save();
            ZallaRio.WriteLine("Saved window location and size.");
        }

        private void winMain_Closed(object sender, EventArgs e)
        {
            ZallaRio.WriteLine("Window closed.");
            // Closing this window shuts down the whole application.
            App.Current.Shutdown();


        }

        private void winMain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void thumbGrip_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the grip while either Ctrl key is held resets window and content to the
            // default 1366×768 size.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                Width = _DefaultWindowWidth;
                Height = _DefaultWindowHeight;
                viewMain.Width = _DefaultWindowWidth;
                viewMain.Height = _DefaultWindowHeight;
                viewMain.UpdateLayout();
                gridMainContents.UpdateLayout();
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {            
            App.Current.Shutdown();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }
        #endregion


        #region Game List events

        private void rzGamesList_OnTabClick(object sender, EventArgs e)
        { }

        /// <summary>
        /// Animates the element's margin to the target over 100 ms, starting from its current
        /// value.
        /// </summary>
        private void AnimateMargin(FrameworkElement fe, Thickness margin)
        {
            TimeSpan tspan = TimeSpan.FromMilliseconds(100);
            ThicknessAnimation anim = new ThicknessAnimation(margin, (Duration)tspan);
            fe.BeginAnimation(FrameworkElement.MarginProperty, anim);
        }

        /// <summary>
        /// Works out the offsets for the current list mode and passes the collapsed state to each
        /// tab's filler. In Expanded mode the no-device panel shifts right by
        /// _GameListCollapseWidth from _BaseMargin; in Collapsed mode it returns to _BaseMargin.
        /// </summary>
        private void AdjustUIBasedOnGameListCollapse(bool bAnimateActive)
        {
            Thickness margin;
            Thickness nodevicemargin;
            
            bool collapsed = (rzGamesList.Mode == RzExpandingViewerControl.ExpandingViewerMode.Collapsed);
    
            if (rzGamesList.Mode == RzExpandingViewerControl.ExpandingViewerMode.Collapsed)
            {
                margin = new Thickness(0, 28, 0, 0);
                nodevicemargin = _BaseMargin;
            }
            else
            {
                margin = new Thickness(_GameListCollapseWidth, 28, 0, 0);
                nodevicemargin = new Thickness(_BaseMargin.Left + _GameListCollapseWidth, _BaseMargin.Top, 
                                                _BaseMargin.Right, _BaseMargin.Bottom);
            }

            AdjustUIBasedOnGameListCollapse(tabStats, fillerStats, bAnimateActive, collapsed);
            AdjustUIBasedOnGameListCollapse(tabItemMouseClick, fillerHeatmap, bAnimateActive, collapsed);
            AdjustUIBasedOnGameListCollapse(tabItemMouseMove, fillerMousemap, bAnimateActive, collapsed);
            AdjustUIBasedOnGameListCollapse(tabItemKeystrokes, fillerKeystrokesmap, bAnimateActive, collapsed);

            AnimateMargin(gridNoDevice, nodevicemargin);
        }

        /// <summary>
        /// Only the filler of the selected tab animates; the fillers of hidden tabs change without
        /// animation.
        /// </summary>
        private void AdjustUIBasedOnGameListCollapse(TabItem tab, ExpandingFiller filler, bool bAnimateActive, bool collapsed)
        {
            if (collapsed)
            {
                filler.Collapse(bAnimateActive && tab.IsSelected);
            }
            else
            {
                filler.Expand(bAnimateActive && tab.IsSelected);
            }
        }

        private void AdjustUIBasedOnGameListCollapse(ExpandingFiller filler, bool bAnimateActive, bool collapsed)
        {
            if (collapsed)
            {
                filler.Collapse(bAnimateActive);
            }
            else
            {
                filler.Expand(bAnimateActive);
            }
        }

        private void rzGamesList_OnExpand(object sender, EventArgs e)
        {
            AdjustUIBasedOnGameListCollapse(true);
        }

        private void rzGamesList_OnCollapse(object sender, EventArgs e)
        {
            AdjustUIBasedOnGameListCollapse(true);
        }
        #endregion


        #region Others UI events

        /// <summary>
        /// Shows either the share panel or the no-device panel and puts every tab view into demo
        /// mode while no device is present.
        /// </summary>
        private void AdjustUIBasedOnNoDevice()
        {
            if (_HasNoDevice)
            {
                gridShare.Visibility = Visibility.Collapsed;
                gridNoDevice.Visibility = Visibility.Visible;
            }
            else
            {
                gridShare.Visibility = Visibility.Visible;
                gridNoDevice.Visibility = Visibility.Collapsed;
            }
            
            // flip all views to demo mode
            foreach (IRzView irzview in _AvailableTabViews)
            {
                irzview.SetDemoMode(_HasNoDevice);
            }
        }

        private void btnVisitIxtelinStore_Click(object sender, RoutedEventArgs e)
        {
            // Opens the URL from the settings through the shell, so the system default handler is
            // used.
            Process.Start(new ProcessStartInfo(ZenmeMex.Properties.Settings.Default.IxtelinStoreUrl) { UseShellExecute = true });
        }

        private void btnViewCompatible_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(ZenmeMex.Properties.Settings.Default.SynapseUrl) { UseShellExecute = true });
        }

        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure to send the feedback request is only logged and does not reach the
                // user.
                RzConfiguratorMessenger.ZenmeMexOpenSynapseFeedback();
                ZallaRio.WriteLine("Sent message to Synapse to open feedback UI.");
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("ERROR: Could not run feedback: " + ex.Message);
            }


        }
        #endregion


        #region Tabs and Views

        /// <summary>
        /// Have all tab control items updated.
        /// </summary>
        private void UpdatePage_StatsOverview()
        {
            rzViewStats.OnGameSelected();
        }

        private void UpdatePage_Heatmap()
        {
            rzViewHeatmap.OnGameSelected();
        }

        private void UpdatePage_Mousemap()
        {
            rzViewMousemap.OnGameSelected();
        }

        private void UpdatePage_KeyStrokesmap()
        {
            rzViewKeyStrokesmap.OnGameSelected();
        }
        #endregion


        #region RzView events

        /// <summary>
        /// Need to inform which view is showing...
        /// </summary>
        private void tabCtrlMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so selectors nested inside the tabs
            // also raise it here. Events from any source other than a TabControl are ignored.
            if (e.Source is TabControl == false) { return; }

            IRzView activeview = null;

            if (tabStats.IsSelected)
            {
                // With the stats tab, it alone is activated and all other views are deactivated.
                rzViewStats.ActivateView(true);
                foreach (IRzView irzv in _AvailableTabViews)
                {
                    if (irzv != rzViewStats)
                    {
                        irzv.ActivateView(false);
                    }
                }
                activeview = rzViewStats; 
            }
            else
            {
                rzViewStats.ActivateView(false);
                if (tabItemMouseClick.IsSelected)
                {
                    activeview = rzViewHeatmap;
                }
                else if (tabItemMouseMove.IsSelected)
                {
                    activeview = rzViewMousemap;
                }
                else if (tabItemKeystrokes.IsSelected)
                {
                    activeview = rzViewKeyStrokesmap;
                }

                // Only the view that matched a selected tab is activated. If none matched,
                // activeview stays null, every view is deactivated and sharing becomes a no-op.
                foreach (IRzView irzv in _AvailableTabViews)
                {
                    irzv.ActivateView( (activeview == irzv) );
                }
            }

            _ActiveView = activeview;
        }

        private void rzViewHeatmap_OnEditClick(object sender, EventArgs e)
        {
            rzViewHeatmapSettings.Show();
        }

        private void rzViewMousemap_OnEditClick(object sender, EventArgs e)
        {
            rzViewMousemapSettings.Show();
        }

        private void rzViewKeyStrokesmap_OnEditClick(object sender, EventArgs e)
        {
            rzViewKeystrokesSettings.Show();
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            rzViewSettings.Show();
        }

        private void rzGamesList_OnAddClick(object sender, EventArgs e)
        {
            rzViewAddGames.Show();
        }

        private void rzGamesList_OnReloadClick(object sender, EventArgs e)
        {
            ReloadData();
        }

        private void rzGamesList_OnEditClick(object sender, EventArgs e)
        {
            rzViewEditGame.Show();

        }     

        private void btnEnableDataTrackingShortcut_Click(object sender, RoutedEventArgs e)
        {
            rzViewSettings.tabGeneral.IsSelected = true;
            rzViewSettings.Show();
        }
        #endregion


        #region Windows messages

        /// <summary>
        /// The window handle exists only from this point on, so the message hook is installed here
        /// and not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Handles the custom window messages: plug events trigger a full data load, some messages
        /// close the window, one updates the language, one toggles the sync logo and one reloads
        /// data. It always returns IntPtr.Zero and never sets handled, so every message also
        /// reaches normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 38780:
                    ZallaRio.WriteLine("Recieved DEVICEPLUGIN message. Rescanning data.");
                    InitializeSynapseData();
                    break;
                case 38781:
                    ZallaRio.WriteLine("Recieved DEVICEPLUGOUT message. Rescanning data.");
                    InitializeSynapseData();
                    break;
                case 38769:
                    ZallaRio.WriteLine("Recieved SYNAPSELOGOUT message. Closing down app.");
                    Close();
                    break;
                case 38773:
                    // A wParam below 100 turns the sync logo on. At 100 or more the logo is turned
                    // off and the user nickname is read again.
                    if (wParam.ToInt64() < 100)
                    {
                        if (!(logoSynch.IsEnabled))
                        {
                            logoSynch.IsEnabled = true;
                        }
                    }
                    else
                    {
                        logoSynch.IsEnabled = false;
                        RzUiHelper.UpdateUserNickName();
                    }
                    break;
                case 38771:
                    ZallaRio.WriteLine("Recieved ZENMEMEX_MSG_SYNAPSECHANGELANGUAGE. Adjusting UI.");
                    UpdateLanguage();
                    break;
                case 38772:
                    Close();
                    break;
                case 38775:
                    // A nonzero wParam hides the tracking shortcut; zero shows it.
                    bool enabled = (wParam.ToInt64() != 0);
                    EnableSettingShortcut(!enabled);
                    break;
                case 38778:
                    ZallaRio.WriteLine("Recieved REFRESDATA message. Reloading data.");
                    ReloadData();
                    // After starting the reload, the two map views also process their file
                    // changes.
                    rzViewHeatmap.HandleFileChanges();
                    rzViewMousemap.HandleFileChanges();
                    break;
                default:
                    break;
            }

            return IntPtr.Zero;
        }
        #endregion


        #region Helpers

        /// <summary>
        /// Reads the language from the registry, applies it as the UI culture and renames the
        /// all-games entry. Then every view and the settings panel update their text, and the
        /// China-only share items are shown or hidden for the new culture.
        /// </summary>
        private void UpdateLanguage()
        {
            RegistryManager rm = new RegistryManager();

            LocalizationManager.UICulture = new CultureInfo(rm.GetSynapseLanguageValue());
            
            // Update "All Games", which is a hardcoded string
            GameItem allGamesItem = GameItem.GetGameItemForAllGames();
            if (allGamesItem != null) 
            {
                allGamesItem.DisplayName = LocalizationManager.ResourceManager.GetString("ALL_GAMES");

                if (_GameSelectorItems.Count() > 0)
                {
                    // Only the last selector is checked, and it is renamed only if it is the
                    // all-games entry.
                    RzGameSelectorItemControl allgames = _GameSelectorItems.Last();

                    if (allgames != null)
                    {
                        if (allgames.IsAllGames)
                        {
                            // Both the identifier name and the visible title are updated so they
                            // match the new display name.
                            allgames.GameId.Name = allGamesItem.DisplayName;
                            allgames.Title = allGamesItem.DisplayName;
                        }
                    }
                }
            }

            // update views
            foreach (IRzView irzview in _AvailableTabViews)
            {
                irzview.UpdateLanguage();
            }

            rzViewSettings.UpdateLanguage();

            // Show china weibos only if china culture
            ShowChinaSocial();
        }
        #endregion


        #region Command line handling

        /// <summary>
        /// Have to parse the command line before the app window is loaded.
        /// </summary>
        private void ParseCommandLine()
        {
            // Compares every argument, including the executable path, against the two known
            // switches, trimmed and case-insensitive. Unknown arguments are ignored.
            string[] args = Environment.GetCommandLineArgs();

            foreach (string arg in args)
            {
                // check if Synapse Sync is ongoing. if yes, display the sync logo on title bar.
                if (String.Compare(arg.Trim(), CommandParameterDefinitions._SYNC_ONGOING, true) == 0)
                {
                    logoSynch.IsEnabled = true;
                }
                if (String.Compare(arg.Trim(), CommandParameterDefinitions._SKIPDATALOADING, true) == 0)
                {
                    _TheManager.SkipDataLoading = true;
                }
            }
        }
        #endregion


        #region Event handlers

        /// <summary>
        /// Handler when we detect that Synapse is closed.
        /// </summary>
        private void OnConfiguratorEnd(object sender, EventArgs e)
        {
            // Background work in the views is cancelled before closing; the close then leads to
            // Closed and shutdown.
            foreach (IRzView irzview in _AvailableTabViews)
            {
                irzview.CancelAllProcessing();
            }

            Close();
        }

        public void EnableSettingShortcut(bool enable)
        {
            // Hidden, unlike Collapsed, keeps the button's layout space while it is invisible.
            btnEnableDataTrackingShortcut.Visibility = enable ? Visibility.Visible : Visibility.Hidden ;
        }


        #endregion


        #region Sharing Handlers
        
        /// <summary>
        /// Attempts to go through with a share of type sharetype. 
        /// Share will fail if user cannot share after connection or if user does not want to connect
        /// </summary>
        private void AttemptAShare(RzShareBase share, RzSharingTypes sharetype) 
        {
            // saving as an image does not need a connection
            if (sharetype == RzSharingTypes.File)
            {
                // The File share type goes straight to the active view and needs no connection.
                _ActiveView.Share(sharetype);
            }
            else
            {
                if (share.State != RzSharingStates.Connected)
                {
                    // One connect attempt is made. If the state is still not Connected afterwards,
                    // nothing is shared and no error is raised.
                    share.Connect();
                }

                if (share.State == RzSharingStates.Connected)
                {
                    _ActiveView.Share(sharetype);
                }
            }
        }

        /// <summary>
        /// You should never be able to use this button if you cannot share...
        /// </summary>
        private void rzShareComboBox_RzOnSharingItemClick(RzSharingTypes sharetype)
        {
            // Without an active view there is nothing to share, so the click is ignored.
            if (_ActiveView == null) { return; }

            switch (sharetype)
            {
                case RzSharingTypes.File:
                    _ActiveView.Share(sharetype);
                    break;
                case RzSharingTypes.Facebook:
                    AttemptAShare(_SharingManager.Facebook, sharetype);
                    break;
                case RzSharingTypes.Twitter:
                    AttemptAShare(_SharingManager.Twitter, sharetype);
                    break;
                case RzSharingTypes.SinaWeibo:
                    AttemptAShare(_SharingManager.SinaWeibo, sharetype);
                    break;
                case RzSharingTypes.TencentWeibo:
                    AttemptAShare(_SharingManager.Tencent, sharetype);
                    break;         
                // Any other sharing type is ignored.
                default:
                    break;
            }
        }
        #endregion
    }
}
