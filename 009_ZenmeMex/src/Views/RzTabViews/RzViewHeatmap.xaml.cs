/*
 * Shows a mouse-click heatmap for the active game, filtered by the device and history period
 * chosen in the header. ShowGameMap restores the game's saved frequency, opacity and crop
 * rectangle, then asks RzHeatmapFactory for a generator that fits the device and period. That
 * generator goes to ShowMapBasedOnProgress. The factory's OnProgress event calls the same method,
 * so direct calls and later progress reports share one path: a loading overlay below 100, and the
 * output image over the game background at 100. Sharing is turned off while a map loads and on
 * only once a map with data is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.FrontEnd;
using ZenmeMex.UserControls;
using Ixtelin.DataTracking.Logs;
using Ixtelin.Wpf.Localization;
using System.ComponentModel;
using Ixtelin.Sharing.UI;

namespace ZenmeMex.Views
{
    /// <summary>
    /// Interaction logic for RzViewHeatmap.xaml
    /// </summary>
    public partial class RzViewHeatmap : RzMapTabViewBase
    {
        /// <summary>
        /// Taken from the HeatGradient resource in the constructor; SetHeatmapColors rewrites its
        /// stops in place instead of creating a new brush, so anything using this resource picks up
        /// the change.
        /// </summary>
        private LinearGradientBrush _GradientResource;

        /// <summary>
        /// Needs the host from SetReferenceView before it can generate; its progress event is wired
        /// in the constructor.
        /// </summary>
        private RzHeatmapFactory _Factory = new RzHeatmapFactory();
        private List<RzHeatmapGenerator> _MapGenerators = new List<RzHeatmapGenerator>();

        /// <summary>
        /// Backing value for Frequency; writing this field directly skips SetHeatmapColors, so the
        /// gradient is not updated.
        /// </summary>
        public double _Frequency = 0.1; // default offset value

        /// <summary>
        /// Filled from GameSettings.cropRect in ShowGameMap and written back by UpdateGameSettings.
        /// </summary>
        public Rect clipping_rect;

        public RzViewHeatmap()
        {
            InitializeComponent();            
            imgHeatmap.Source = null;
            // Blurring the whole heatmap grid softens the generated image; the radius is 8
            // device-independent units.
            System.Windows.Media.Effects.BlurEffect blur = new System.Windows.Media.Effects.BlurEffect();
            blur.Radius = 8.0;
            this.gridHeatmap.Effect = blur;
            
            this.Background = Brushes.Transparent;

            // Subscribed here, before any generator exists, so every progress report from the
            // factory reaches ShowMapBasedOnProgress.
            _Factory.OnProgress += new GenerateHeatmapProgressDelegate(OnProgressLoadingMap);
            // The resource must be a LinearGradientBrush, or this cast throws while the view is
            // being built.
            _GradientResource = (LinearGradientBrush)Resources["HeatGradient"];
        }

        #region Public Methods
        public override void SetReferenceView(IRzViewHost host)
        {
            base.SetReferenceView(host);
            // The factory gets the same host as the base view; it has to be set before ShowGameMap
            // asks for generators.
            _Factory.Initialize(host);
        }

        public override void OnGameSelected()
        {
            // A hidden view does no work here; ActivateView rebuilds the header and the map when
            // the view is shown.
            if (_IsActive)
            {
                PopulateHistory(rzHeader, true);
                // The device list must be rebuilt before ShowGameMap, which reads the selected
                // device item from rzHeader.
                PopulateDeviceSelector();
                ShowGameMap();
            }
        }

        public override void Clear()
        {            
            imgHeatmap.Source = null;
            // The default image stays visible as a placeholder until imgBackground_SourceUpdated
            // sees a real background.
            imgDefault.Visibility = Visibility.Visible;
            imgBackground.Source = null;
        }

        public override void ActivateView(bool active)
        {
            // Deactivating only clears this flag; ShowMapBasedOnProgress checks it, so progress
            // reports are ignored while the view is hidden.
            _IsActive = active;
            if (active)
            {
                RzViewHelper.AnimateActivateViewTab(this, false);
                PopulateHistory(rzHeader, true);
                PopulateDeviceSelector();
                ShowGameMap();
            }
        }

        public override void Share(Ixtelin.Sharing.UI.RzSharingTypes sharetype)
        {            
            // Refreshes the cached screenshot so the shared image matches the current map; None
            // refreshes nothing and matches no case below.
            if (sharetype != RzSharingTypes.None)
            {                
                UpdateScreenShot();
            }

            switch (sharetype)
            {
                case RzSharingTypes.File:
                    RzViewHelper.ShareToFile(GetActiveGame(), Ixtelin.DataTracking.Common.Utils.FileDefinitions.HEATMAPSUFFIX);
                    break;

                case RzSharingTypes.Facebook:
                    // The social cases differ only in the title key; the uploading, success and
                    // failure texts are formatted with _GameName, which ShowGameMap sets.
                    RzViewHelper.ShareToSocialMedia(
                        _Host,
                        sharetype,
                        LocalizationManager.ResourceManager.GetString("PUBLISH_TO_FACEBOOK_nc"),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_MOUSECLICK_text"), _GameName),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_MOUSECLICK_text"), _GameName),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_MOUSECLICK_text"), _GameName));
                    break;

                case RzSharingTypes.Twitter:
                    RzViewHelper.ShareToSocialMedia(
                        _Host,
                        sharetype,
                        LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TWITTER_nc"),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_MOUSECLICK_text"), _GameName),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_MOUSECLICK_text"), _GameName),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_MOUSECLICK_text"), _GameName));
                    break;

                case RzSharingTypes.TencentWeibo:
                    RzViewHelper.ShareToSocialMedia(
                        _Host,
                        sharetype,
                        LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TENCENT_nc"),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_MOUSECLICK_text"), _GameName),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_MOUSECLICK_text"), _GameName),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_MOUSECLICK_text"), _GameName));
                    break;

                case RzSharingTypes.SinaWeibo:
                    RzViewHelper.ShareToSocialMedia(
                        _Host,
                        sharetype,
                        LocalizationManager.ResourceManager.GetString("PUBLISH_TO_SINAWEIBO_nc"),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_MOUSECLICK_text"), _GameName),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_MOUSECLICK_text"), _GameName),
                        string.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_MOUSECLICK_text"), _GameName));
                    break;
            }

        }

        public override void UpdateScreenShot()
        {
            GameItem game = GetActiveGame();
            if (game == null)
                return;

            // Forces the heatmap image to render and lay out before gridMap is captured, so the
            // cache holds the current image and not an earlier one.
            imgHeatmap.InvalidateVisual();
            imgHeatmap.UpdateLayout();

            RzUiHelper.UpdateScreenShotCache(
                gridMap,
                game.DisplayName.ToUpper(),
                LocalizationManager.ResourceManager.GetString("HEATMAPS"),
                LocalizationManager.ResourceManager.GetString("MOUSE_CLICKS"));
        }

        public override void CancelAllProcessing()
        {
            _Factory.CancelAllProcessing();
        }

        public override void UpdateGameSettings()
        {
            GameItem game = GetActiveGame();
            if (game == null)
                return;

            // Saves the current view state so that ShowGameMap restores it the next time this game
            // is shown.
            game.GameSettings.HeatmapFrequency = this.Frequency;
            game.GameSettings.HeatmapOpacity = gridHeatmap.Opacity;
            game.GameSettings.cropRect.left = clipping_rect.Left;
            game.GameSettings.cropRect.top = clipping_rect.Top;
            game.GameSettings.cropRect.width = clipping_rect.Width;
            game.GameSettings.cropRect.height = clipping_rect.Height;

            game.SaveSettings();
        }

        public override void HandleFileChanges()
        {
            _Factory.ScanForDirtyMaps();
        }

        public override void UpdateLanguage()
        {
            base.UpdateLanguage();
            PopulateHistory(rzHeader, true);
        }

        public override void SetDemoMode(bool isdemo)
        {
            EnableHeader(!isdemo, rzHeader);
        }
        #endregion

        #region Private Methods

        private void ShowGameMap()
        {
            // Each rebuild starts from an empty map with sharing off; sharing comes back only when
            // a generator finishes with data.
            Clear();
            _Host.EnableSharing(false);
            GameItem game = GetActiveGame();
            if (null == game)
            {
                HideLoadingProgress();
                return;
            }
            
            NoDataGrid.Visibility = Visibility.Collapsed;
            // NoDataGrid was just collapsed, so the edit button is always enabled here; it is
            // checked again after the generator is chosen.
            btnEdit.IsEnabled = (NoDataGrid.Visibility != Visibility.Visible);

            if (null == _Factory.TheManager)
            {
                // The factory's manager is taken from the host the first time it is needed and
                // kept after that.
                _Factory.TheManager = _Host.TheManager;
            }

            // Set through the property so the gradient is rebuilt for the saved frequency.
            this.Frequency = game.GameSettings.HeatmapFrequency;
            gridHeatmap.Opacity = game.GameSettings.HeatmapOpacity;
            clipping_rect = new Rect(game.GameSettings.cropRect.left,
                                     game.GameSettings.cropRect.top,
                                     game.GameSettings.cropRect.width,
                                     game.GameSettings.cropRect.height);

            HistoryTypes period = rzHeader.RzSelectedHistory;
            _GameName = game.DisplayName; // Need a stand in copy of the Game Name
            DeviceDescriptor dd = (rzHeader.RzSelectedDeviceItem != null) ? rzHeader.RzSelectedDeviceItem.Tag as DeviceDescriptor : null;            
            // With no device selected, the restored settings stay but no map is requested and the
            // game time is not updated.
            if (dd == null)
                return;

            GameItem oGame = game;
            // All Games in the last-session period maps to the most recently updated game; oGame
            // is used only by the single-game generator and by SetGameTime.
            if (game.IsAllGames && period == HistoryTypes.LastSession)
            {
                oGame = _Host.TheManager.GetLatestUpdatedGame();
            }

            // The branches are checked in order: the All Devices and Other Devices choices win
            // over the All Games case, so All Games with All Devices uses GetAllDevicesGenerator
            // with the All Games item.
            if (dd == DeviceDescriptor.GetAllDevicesDescriptor())
            {
                RzHeatmapGenerator generator = _Factory.GetAllDevicesGenerator(game, period);
                ShowMapBasedOnProgress(generator);
            }
            else if (dd == DeviceDescriptor.GetOtherDevicesDescriptor())
            {
                RzHeatmapGenerator generator = _Factory.GetOtherDeviceGenerator(game, period);
                ShowMapBasedOnProgress(generator);
            }
            else if (game.IsAllGames && period != HistoryTypes.LastSession)
            {
                // The all-games heatmap data is loaded into the manager before the generator for
                // it is requested.
                _Host.TheManager.LoadAllGamesHeatmapXML();
                RzHeatmapGenerator generator = _Factory.GetAllGamesGenerator(dd, period);
                ShowMapBasedOnProgress(generator);
            }
            else
            {
                RzHeatmapGenerator generator = _Factory.GetSingleGameGenerator(oGame, dd, period);
                // A null generator means no data: the no-data panel, game time and background are
                // shown, and the method returns early, skipping the final button update because
                // the button is already set to match.
                if (generator == null)
                {
                    NoDataGrid.Visibility = Visibility.Visible;
                    HideLoadingProgress();
                    SetGameTime(oGame, dd);
                    _BackgroundImagePath = game.CustomBackgroundPath;
                    _DefaultBackgroundImagePath = game.DefaultBackgroundPath;
                    LoadBackgroundImage(imgDefault, imgBackground, game.IsUsingCustomBackground ? game.CustomBackgroundPath : game.DefaultBackgroundPath);
                    return;
                }

                ShowMapBasedOnProgress(generator);
            }

            btnEdit.IsEnabled = (NoDataGrid.Visibility != Visibility.Visible);
            SetGameTime(oGame, dd);
        }

        public double Frequency
        {
            get
            {
                return _Frequency;
            }
            set
            {
                _Frequency = value;
                SetHeatmapColors(_Frequency);
            }
        }

        private void SetHeatmapColors(double frequency)
        {
            // Inverts the setting into a gradient offset; the default 0.1 gives 0.8, and 0.9 gives
            // 0.0.
            frequency = 0.9 - frequency;

            Color endColor = RzUiHelper.GetFrequencyColorAtOffset(frequency);
            LinearGradientBrush gradient = _GradientResource;
            gradient.GradientStops.Clear();

            // Walks from the last index down to 1, adding colour stops until the first offset
            // above the threshold. Index 0 never becomes a colour stop; its offset is used for the
            // final transparent stop.
            for (int i = RzUiHelper.HeatmapColorOffset.Count() - 1; i > 0; i--)
            {
                try
                {
                    if (RzUiHelper.HeatmapColorOffset[i] > frequency)
                        break;
                    
                    gradient.GradientStops.Add(
                        new GradientStop((Color)ColorConverter.ConvertFromString(RzUiHelper.HeatmapColors[i]), 
                        RzUiHelper.HeatmapColorOffset[i]));
                }
                catch (Exception e)
                {
                    // A colour string that fails to convert drops only that stop; the loop goes on
                    // to the next index.
                    Console.WriteLine(e.Message);
                    continue;
                }
            }
            
            // With the default threshold of 0.8, the end colour sits at 0.8 and fades to
            // transparent at 1.1, followed by a transparent stop at HeatmapColorOffset[0].
            gradient.GradientStops.Add(new GradientStop(endColor, frequency));
            gradient.GradientStops.Add(new GradientStop(Colors.Transparent, frequency + 0.3));
            gradient.GradientStops.Add(new GradientStop(Colors.Transparent, RzUiHelper.HeatmapColorOffset[0]));
        }

        private void SetGameTime(GameItem game, DeviceDescriptor dd)
        {
            if (dd == null)
                return;

            // The stored last-played time is converted to local time before display; the hours use
            // the period selected in the header.
            DateTime lastPlayed           = TimeZone.CurrentTimeZone.ToLocalTime(_Host.TheManager.GetLastPlayedHeatmap(game, dd));
            string strLastPlayed          = lastPlayed.ToString();
            double hoursPlayed            = _Host.TheManager.GetHoursPlayedHeatmap(game, dd, rzHeader.RzSelectedHistory);
            SetGameTime(txtLastPlayed, txtHoursPlayed, strLastPlayed, hoursPlayed);
        }
        
        private void PopulateDeviceSelector()
        {
            bool isPreviousSelectedDeviceFound = false;

            // Suppresses header change events while the list is rebuilt, so clearing and
            // reselecting do not start ShowGameMap several times.
            rzHeader.DisableEventing = true;
            ComboBoxItem oldDevice = rzHeader.RzSelectedDeviceItem;
            
            // The first item is kept as the All Devices entry and re-tagged, so ShowGameMap can
            // recognise it by its descriptor.
            ComboBoxItem allDevices = rzHeader.RzDeviceSelector.Items[0] as ComboBoxItem;
            allDevices.Tag = DeviceDescriptor.GetAllDevicesDescriptor();

            rzHeader.RzDeviceSelector.Items.Clear();
            rzHeader.RzDeviceSelector.Items.Add(allDevices);

            GameItem game = GetActiveGame();
            if (null == game) return;

            int index = 0;
            foreach(DeviceDescriptor dd in _Host.TheManager.Devices) 
            {
                // Only mouse devices are listed.
                if (dd.DeviceType == RzDeviceType.Mouse)
                {
                    ComboBoxItem cbi = new ComboBoxItem();                    
                    cbi.Content = dd.Name;
                    cbi.Tag = dd;                    
                    rzHeader.RzDeviceSelector.Items.Add(cbi);
                    // The index is incremented before the comparison, so the first mouse is at
                    // index 1, just after All Devices.
                    index++;

                    // The earlier selection is found again by comparing item Content, because the
                    // ComboBoxItems themselves are new objects.
                    if ((oldDevice != null) && (oldDevice.Content == cbi.Content))
                    {
                        rzHeader.RzSelectedDeviceIndex = index;
                        isPreviousSelectedDeviceFound = true;
                    }
                }
            }

            if (!isPreviousSelectedDeviceFound)
            {
                // If the earlier device is gone, or nothing was selected, the selection falls back
                // to All Devices.
                rzHeader.RzSelectedDeviceIndex = 0;
            }

            rzHeader.DisableEventing = false;
        }

        private void OnProgressLoadingMap(RzHeatmapGenerator sender)
        {
            ShowMapBasedOnProgress(sender);
        }

        private void ShowMapBasedOnProgress(RzHeatmapGenerator sender)
        {
            // Progress from a generator is dropped while the view is inactive.
            if (!_IsActive)
                return;

            // Progress of 100 or more means the generator is done, whether or not it found any
            // data.
            if (sender.Progress >= 100)
            {
                GameItem game = GetActiveGame();
                if (null == game)
                    return;

                if (sender.HasData)
                {
                    _BackgroundImagePath = game.CustomBackgroundPath;
                    _DefaultBackgroundImagePath = game.DefaultBackgroundPath;
                    LoadBackgroundImage(imgDefault, imgBackground, game.IsUsingCustomBackground ? game.CustomBackgroundPath : game.DefaultBackgroundPath);
                    try
                    {
                        // A file that fails to load is only logged; the heatmap image stays empty.
                        imgHeatmap.Source = RzUiHelper.LoadImage(sender.OutputPath);
                    }
                    catch (Exception )
                    {
                        ZallaRio.WriteLine("ERROR: Could not load generated file: " + sender.OutputPath);
                    }

                    if (txtHoursPlayed.Visibility != Visibility.Visible || txtLastPlayed.Visibility != Visibility.Visible)
                    {
                        txtHoursPlayed.Visibility = Visibility.Visible;
                        txtLastPlayed.Visibility = Visibility.Visible;
                    }
                    
                    _Host.EnableSharing(true);
                }
                else
                {
                    NoDataGrid.Visibility = Visibility.Visible;
                }
                // The edit button is enabled only when a map with data is shown.
                btnEdit.IsEnabled = (NoDataGrid.Visibility != Visibility.Visible);
                HideLoadingProgress();
                // The screenshot cache is refreshed as soon as the final map or the no-data panel
                // is displayed.
                UpdateScreenShot();
            }
            else
            {
                _Host.EnableSharing(false);
                if (txtHoursPlayed.Visibility == Visibility.Visible || txtLastPlayed.Visibility == Visibility.Visible)
                {
                    txtHoursPlayed.Visibility = Visibility.Hidden;
                    txtLastPlayed.Visibility = Visibility.Hidden;
                }

                // A negative progress value ends loading without showing a map.
                if (sender.Progress < 0)
                {
                    HideLoadingProgress();
                    return;
                }

                txtProgress.Text = sender.Progress.ToString() + "%";
                // Only the first progress report clears the image, covers the map and disables the
                // contents; later reports just update the percentage text.
                if (LoadingGrid.Visibility != Visibility.Visible)
                {
                    imgHeatmap.Source = null;
                    mapCover.Visibility = Visibility.Visible;
                    LoadingGrid.Visibility = Visibility.Visible;
                    ContentsGrid.IsEnabled = false;                    
                }
            }
        }
        
        private void HideLoadingProgress()
        {
            // The check makes a repeated call harmless; the contents are enabled again only if
            // loading was shown.
            if (LoadingGrid.Visibility == Visibility.Visible)
            {
                mapCover.Visibility = Visibility.Hidden;
                LoadingGrid.Visibility = Visibility.Collapsed;
                ContentsGrid.IsEnabled = true;
            }
        }

        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// OnEditClick forwards to this private event; btnEdit_Click raises it with this view as
        /// the sender.
        /// </summary>
        private event EventHandler _btnEditClick;
        [Browsable(true)]
        public event EventHandler OnEditClick
        {
            add
            {
                _btnEditClick += value;
            }
            remove
            {
                _btnEditClick -= value;
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (_btnEditClick != null)
            {
                _btnEditClick(this, new EventArgs());
            }
        }

        private void imgBackground_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {

            // The default image is hidden only when a background with a height above zero has
            // loaded.
            if (imgBackground.Source != null && imgBackground.Source.Height > 0)
            {
                imgDefault.Visibility = Visibility.Hidden;
            }
        }

        private void rzHeader_OnRzPeriodSelectedChanged(object sender, EventArgs e)
        {
            // A change of period rebuilds the whole map with a new generator.
            ShowGameMap();
        }

        private void rzHeader_OnRzDeviceSelectedChanged(object sender, EventArgs e)
        {
            // A change of device also rebuilds the whole map.
            ShowGameMap();
        }

        public void RefreshMap()
        {
            // Replaces any earlier effect with a new colorizer that uses the PaletteBrush
            // resource; FindResource throws if that resource cannot be found.
            imgHeatmap.Effect = null;

            ZenmeMex.Effects.HeatmapColorizer effect = new ZenmeMex.Effects.HeatmapColorizer();
            effect.Palette = (Brush)FindResource("PaletteBrush");

            imgHeatmap.Effect = effect;
        }

        private void RzMapTabViewBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the sample heatmap into the no-data panel.
            imgNoData.Source = RzUiHelper.SampleDataHeatmapImage;
        }
    }
}
