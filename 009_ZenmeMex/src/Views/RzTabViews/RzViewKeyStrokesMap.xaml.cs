/*
 * Shows keystroke statistics per device for the host's active game in a tab. A header combo box
 * lists the keyboard and keypad devices that have stats for the game or are connected. Picking one
 * fills the keystroke count, an exerted-force value and a map control, all taken from the stats
 * for the history range chosen in the header. When no device qualifies, the view switches to a
 * demo mode with fixed sample values. SetReferenceView wires the image-state and units-change
 * events to the host. A units change only sets a flag, and the view redraws later when
 * RefreshIfSystemOfUnitChanged is called.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.FrontEnd;
using Ixtelin.Sharing.UI;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.Common.Utils;
using Localization = Ixtelin.Wpf.Localization;

namespace ZenmeMex.Views
{
    public partial class RzViewKeyStrokesmap : RzTabViewBase
	{
        public RzViewKeyStrokesmap()
        {
            InitializeComponent();
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// Keystroke frequency. It is reloaded from the active game's settings each time the device
        /// list is rebuilt, handed to the map control before each redraw, and written back to the
        /// settings by UpdateGameSettings.
        /// </summary>
        double _frequency = 0;
        public double Frequency
        {
            get { return _frequency; }
            set
            {
                _frequency = value;
            }
        }

        /// <summary>
        /// Set by the units-change handler and cleared by RefreshIfSystemOfUnitChanged, which is
        /// its only reader.
        /// </summary>
        bool _needRefresh = false;

         /// <summary>
         /// Each event is subscribed only when the host exposes its source, so a host without an
         /// image manager or manager gets no image or units updates.
         /// </summary>
         public override void SetReferenceView(IRzViewHost host)
        {
            base.SetReferenceView(host);
            if (_Host.ProductImageManager != null)
            {
                _Host.ProductImageManager.OnProductBitmapStateChanged += rzProductImageStateChange;
            }
            if(_Host.TheManager != null)
            {
                _Host.TheManager.OnSystemOfUnitsChange += rzViewKeyStrokesMap_OnSystemOfUnitsChange;
            }
        }

        /// <summary>
        /// The view repopulates only while the tab is active; an inactive tab picks up the new game
        /// when ActivateView runs.
        /// </summary>
        public override void OnGameSelected()
        {
            if (_IsActive == true)
            {
                PopulateHistory(rzHeader, false);
                PopulateDeviceSelector_Stats();
            }
        }

        public override void Refresh()
        {
        }

        public override void Clear()
        {
        }

        /// <summary>
        /// Activation runs the same steps as OnGameSelected: history first, then the device list,
        /// which reads the header's selected history when it looks up stats.
        /// </summary>
        public override void ActivateView(bool active)
        {
            _IsActive = active;
            if (active == true)
            {
                RzViewHelper.AnimateActivateViewTab(this, false);
                PopulateHistory(rzHeader, false);
                PopulateDeviceSelector_Stats();
            }
        }

        /// <summary>
        /// Does nothing without an active game. Any type but None refreshes the screenshot cache
        /// first, so the shared image matches what is on screen. File writes using the keystrokes
        /// suffix. Each social-media case passes a localized title and uploading, success and
        /// failure messages, each formatted with the game's display name.
        /// </summary>
        public override void Share(RzSharingTypes sharetype)
        {
            GameItem theActiveGame = GetActiveGame();
            if (theActiveGame == null)
            {
                return;
            }

            if (sharetype != RzSharingTypes.None)
            {
                UpdateScreenShot();
            }

            switch (sharetype)
            {
                case RzSharingTypes.File:
                    RzViewHelper.ShareToFile(GetActiveGame(), FileDefinitions.KEYSTROKESSUFFIX);
                    break;

                case RzSharingTypes.Facebook:
                    RzViewHelper.ShareToSocialMedia(
                        _Host,
                        RzSharingTypes.Facebook,
                        Localization.LocalizationManager.ResourceManager.GetString("PUBLISH_TO_FACEBOOK_nc"),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_UPLOADING_KEYSTROKES_text"), theActiveGame.DisplayName),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_KEYSTROKES_text"), theActiveGame.DisplayName),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_FAILED_KEYSTROKES_text"), theActiveGame.DisplayName)
                        );

                    break;

                case RzSharingTypes.Twitter:
                    RzViewHelper.ShareToSocialMedia(
                        _Host,
                        RzSharingTypes.Twitter,
                        Localization.LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TWITTER_nc"),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_UPLOADING_KEYSTROKES_text"), theActiveGame.DisplayName),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_KEYSTROKES_text"), theActiveGame.DisplayName),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_FAILED_KEYSTROKES_text"), theActiveGame.DisplayName)
                        );
                    break;

                case RzSharingTypes.SinaWeibo:
                    RzViewHelper.ShareToSocialMedia(
                        _Host,
                        RzSharingTypes.SinaWeibo,
                        Localization.LocalizationManager.ResourceManager.GetString("PUBLISH_TO_SINAWEIBO_nc"),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_UPLOADING_KEYSTROKES_text"), theActiveGame.DisplayName),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_KEYSTROKES_text"), theActiveGame.DisplayName),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_FAILED_KEYSTROKES_text"), theActiveGame.DisplayName)
                        );
                    break;

                case RzSharingTypes.TencentWeibo:
                    RzViewHelper.ShareToSocialMedia(
                        _Host,
                        RzSharingTypes.TencentWeibo,
                        Localization.LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TENCENT_nc"),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_UPLOADING_KEYSTROKES_text"), theActiveGame.DisplayName),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_KEYSTROKES_text"), theActiveGame.DisplayName),
                        string.Format(Localization.LocalizationManager.ResourceManager.GetString("POST_FAILED_KEYSTROKES_text"), theActiveGame.DisplayName)
                        );
                    break;
            }
        }

        /// <summary>
        /// Captures the map grid into the screenshot cache, labelled with the upper-cased game
        /// name, the localized keystrokes title and the upper-cased device name. Without an active
        /// game, a selected item or a DeviceDescriptor in its Tag, it returns without capturing.
        /// </summary>
        public override void UpdateScreenShot()
        {
            GameItem theActiveGame = GetActiveGame();
            if (theActiveGame == null)
            {
                return;
            }

            ComboBoxItem item = rzHeader.RzSelectedDeviceItem;
            if (item == null)
            {
                return;
            }

            DeviceDescriptor dd = item.Tag as DeviceDescriptor;
            if (dd == null)
            {
                return;
            }

            // Both layouts are forced first, so a capture taken right after values changed in the
            // same call sees the updated content and sizes.
            rzKeyStrokesMap.UpdateLayout();
            gridMap.UpdateLayout();

            // The capture area is offset 15 units down and uses the grid's declared Width and
            // Height at scale 1.
            Rect r = new Rect(0, 15, gridMap.Width , gridMap.Height);
            double scale = 1;
            RzUiHelper.UpdateScreenShotCacheWithDimensions(gridMap, theActiveGame.DisplayName.ToUpper(),
                Localization.LocalizationManager.ResourceManager.GetString("KEYSTROKES"), 
                dd.Name.ToUpper(), r, scale);
        }

        public override void CancelAllProcessing()
        {
        }

        /// <summary>
        /// Persists the current Frequency into the active game's settings and saves them; it does
        /// nothing without an active game.
        /// </summary>
        public override void UpdateGameSettings()
        {
            GameItem theActiveGame = GetActiveGame();
            if (theActiveGame == null)
            {
                return;
            }

            theActiveGame.GameSettings.KeystrokeFrequency = Frequency;
            theActiveGame.SaveSettings();
        }

        public override void HandleFileChanges()
        {
        }

        public override void UpdateLanguage()
        {
            base.UpdateLanguage();
            PopulateHistory(rzHeader, false);
        }

        bool _IsDemoMode = false;

        /// <summary>
        /// Demo mode disables the header, shows the demo and no-data panels, hides game time and
        /// writes fixed sample values. The force value 1390260 is formatted by GetForceUnitString:
        /// metric shows it unchanged, and imperial shows 3065 (3064.9987 rounded). Leaving demo
        /// mode hides those panels but leaves the sample text until real or zero data is written.
        /// EditGrid is made visible only on entry and stays enabled only outside demo mode.
        /// </summary>
        public override void SetDemoMode(bool isdemo)
        {
            _IsDemoMode = isdemo;
            EnableHeader(!isdemo, rzHeader);
            
            if (isdemo == true)
            {
                gridDemo.Visibility = Visibility.Visible;
                EditGrid.Visibility = Visibility.Visible;
                pnlGameTime.Visibility = Visibility.Collapsed;
                gridNoData.Visibility = System.Windows.Visibility.Visible;
                rzHeader.RzDeviceSelector.Text = "BlackWidow Ultimate 2013";

                rzKeyStrokesDisplayItemKeystrokes.txtValue.Text = "23171";
                rzKeyStrokesDisplayItemExertedPressure.txtValue.Text = GetForceUnitString(1390260);
            }
            else
            {
                gridDemo.Visibility = Visibility.Collapsed;
                pnlGameTime.Visibility = Visibility.Visible;
                gridNoData.Visibility = System.Windows.Visibility.Collapsed;
            }
            EditGrid.IsEnabled = !isdemo;
        }

        /// <summary>
        /// Reads IsMetric on each call, so the host and its manager must be set. Metric prints the
        /// number unchanged. Otherwise the value is divided by 453.592368444 and rounded to two
        /// decimals: for example, 1000 gives 2.2046 and shows as 2.2. The localized unit text is
        /// appended after a space.
        /// </summary>
        private string GetForceUnitString(double d)
        {
            string s = "";

            if (_Host.TheManager.IsMetric == true)
            {
                s = d.ToString();
                s += " " + Localization.LocalizationManager.ResourceManager.GetString("FORCEUNIT_text");
            }
            else
            {
                double value = d / 453.592368444;
                value = Math.Round(value, 2);
                s = value.ToString();
                s += " " + Localization.LocalizationManager.ResourceManager.GetString("FORCEUNITIMPERIAL_text");
            }

            return s;
        }

        private void rzHeader_OnRzSelectedChanged(object sender, EventArgs e)
        {
            UpdateKeyStrokeUI();
        }

        /// <summary>
        /// Skipped in demo mode so the sample values stay. When the selected item's Tag is a
        /// descriptor, stats are filled; if none are found, it falls back to the background-only
        /// view, and sharing is enabled only when stats were shown. With no selection it zeros the
        /// values, hides the edit grid, disables sharing and blanks the map. A selected item whose
        /// Tag is not a descriptor changes nothing.
        /// </summary>
        private void UpdateKeyStrokeUI()
        {
            if (_IsDemoMode)
                return;

            ComboBoxItem item = rzHeader.RzSelectedDeviceItem;
            if (item != null)
            {
                DeviceDescriptor dd = item.Tag as DeviceDescriptor;
                if (dd != null)
                {
                    bool valid = PopulateDeviceStatsSingle(dd);
                    if (!valid)
                    {
                        NoDataToDisplay(dd);
                    }
                    _Host.EnableSharing(valid);
                    EditGrid.Visibility = Visibility.Visible;
                }
            }
            else
            {
                DisplayZeroData();
                EditGrid.Visibility = Visibility.Hidden;
                _Host.EnableSharing(false);
                rzKeyStrokesMap.DisplayBlankImage();
            }
        }


        /// <summary>
        /// Skipped in demo mode. Otherwise keystrokes and force show zero, and game time shows "0"
        /// and zero hours.
        /// </summary>
        private void DisplayZeroData()
        {
            if(_IsDemoMode)
                return;

            rzKeyStrokesDisplayItemKeystrokes.txtValue.Text = "0";
            rzKeyStrokesDisplayItemExertedPressure.txtValue.Text = GetForceUnitString(0);
            SetGameTime(txtLastUpdated, txtHoursPlayed, "0", 0);
        }


        /// <summary>
        /// Used when no stats exist for a device. It draws only the device background, zeros the
        /// numbers and refreshes the screenshot so a later share matches the empty map.
        /// </summary>
        private void NoDataToDisplay(DeviceDescriptor dd)
        {
            rzKeyStrokesMap.UpdateBackgroundOnly(dd);
            DisplayZeroData();
            UpdateScreenShot();
        }


        #region UI Helper Functions
        /// <summary>
        /// Rebuilds the combo box from the manager's devices and requests product images for each
        /// keyboard or keypad. The previous choice is restored by comparing Content with the
        /// earlier item. Frequency is also reloaded here from the game settings.
        /// </summary>
        private void PopulateDeviceSelector_Stats()
        {
            GameItem theGame = GetActiveGame();
            if (theGame == null)
                return;

            bool bFound = false;

            // Capture the current selected item.
            ComboBoxItem prevSelectedDeviceItem = rzHeader.RzSelectedDeviceItem;

            // Clearing the items drops the combo box selection, which is why the previous item is
            // captured above.
            rzHeader.RzDeviceSelector.Items.Clear();

            Frequency = theGame.GameSettings.KeystrokeFrequency;

            int nCounter = 0;
            foreach (DeviceDescriptor device in _Host.TheManager.Devices)
            {
                if (device.DeviceType == RzDeviceType.Keyboard || device.DeviceType == RzDeviceType.Keypad)
                {
                    _Host.ProductImageManager.GetProductImages(device);

                    StatisticsItem theStatsItem = _Host.TheManager.GetStatistics(device);
                    GameStats theGameStats = null;

                    if (theStatsItem != null)
                    {
                        string gameName = theGame.DisplayName;
                        // For the all-games entry with last-session history, stats are looked up
                        // under the name of the most recently updated game. If there is no such
                        // game, the all-games name is used.
                        if ((theGame.IsAllGames == true) && (rzHeader.RzSelectedHistory == HistoryTypes.LastSession))
                        {
                            GameItem latestgame = _Host.TheManager.GetLatestUpdatedGame();
                            if (latestgame != null)
                            {
                                gameName = latestgame.DisplayName;
                            }
                        }

                        theGameStats = theStatsItem.GetStatistics(gameName);

                    }



                    // A disconnected device with stats is listed, and so is a connected device
                    // with none.
                    if (theGameStats != null || device.IsConnected)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = device.Name;
                        item.Tag = device;
                        rzHeader.RzDeviceSelector.Items.Add(item);

                        // Check if the previous category selected existing.
                        if (prevSelectedDeviceItem != null)
                        {
                            if (prevSelectedDeviceItem.Content == item.Content)
                            {
                                // nCounter counts only the items added, so it equals the new
                                // item's index in the combo box.
                                rzHeader.RzSelectedDeviceIndex = nCounter;
                                bFound = true;
                            }
                        }

                        nCounter++;
                    }

                }
            }

            // An empty list turns demo mode on, and any listed device turns it off.
            SetDemoMode(rzHeader.RzDeviceSelector.Items.Count == 0);

            // The device might have been removed at where we last restored.
            if (bFound == false)
            {
                // Also runs when there was no previous selection, so the first listed device
                // becomes selected.
                rzHeader.RzSelectedDeviceIndex = 0;
            }
        }


        /// <summary>
        /// Returns false and leaves the displayed values untouched in demo mode, or when there is
        /// no active game, no stats for the device or game, or no data for the header's history
        /// range. On success it fills game time, keystrokes and force, passes Frequency and the
        /// unit system to the map, and refreshes the screenshot.
        /// </summary>
        private bool PopulateDeviceStatsSingle(DeviceDescriptor dd)
        {
            if (_IsDemoMode)
                return false;

            GameItem theGame = GetActiveGame();
            if (theGame == null)
                return false;

            StatisticsItem stats = _Host.TheManager.GetStatistics(dd);
            if (stats == null)
                return false;

            string gameName = theGame.DisplayName;
            if (theGame.IsAllGames == true && rzHeader.RzSelectedHistory == HistoryTypes.LastSession)
            {
                GameItem latestgame = _Host.TheManager.GetLatestUpdatedGame();
                if (latestgame != null)
                {
                    gameName = latestgame.DisplayName;
                }
            }

            GameStats gamestats = stats.GetStatistics(gameName);
           
            if(gamestats == null)
                return false;

            StatsData ds = RzUiHelper.GetActiveHistoryStatsData(gamestats, rzHeader);
            if (ds == null)
                return false;

            SetGameTime(gamestats, ds);

            rzKeyStrokesDisplayItemKeystrokes.txtValue.Text = ds.Keystrokes.ToString();
            // Exerted force is keystrokes times the device's peak force: for example, 100
            // keystrokes at a peak of 60 gives 6000 before unit formatting.
            double value = ds.Keystrokes * dd.KeyDistanceData.PeakForce;
            rzKeyStrokesDisplayItemExertedPressure.txtValue.Text = GetForceUnitString(value);
            rzKeyStrokesMap.Frequency = Frequency;
            rzKeyStrokesMap.UpdateView(dd, ds, _Host.TheManager.IsMetric);
            
            UpdateScreenShot();
            return true;
        }


        /// <summary>
        /// The stored last-played time is converted to local time for display. Hours come from the
        /// selected history range's data.
        /// </summary>
        private void SetGameTime(GameStats stats, StatsData ds)
        {
            DateTime d3 = TimeZone.CurrentTimeZone.ToLocalTime(stats.Stats.LastPlayed);
            string lastupdated = d3.ToString();
            double hours = ds.TotalHours;
            SetGameTime(txtLastUpdated, txtHoursPlayed, lastupdated, hours);
        }

        private void Reload()
        {

        }
        #endregion

        [System.ComponentModel.Browsable(true)]
        public event EventHandler OnEditClick;
        /// <summary>
        /// Raises OnEditClick with this view as the sender; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if(OnEditClick != null)
            {
                OnEditClick(this, new EventArgs());
            }
        }

        /// <summary>
        /// Only marks the view stale; the redraw happens in RefreshIfSystemOfUnitChanged.
        /// </summary>
        void rzViewKeyStrokesMap_OnSystemOfUnitsChange(object sender, EventArgs e)
        {
            _needRefresh = true;
        }

        /// <summary>
        /// Redraws once per units change using the current selection, then clears the flag, so
        /// repeated calls without a new change do nothing.
        /// </summary>
        public void RefreshIfSystemOfUnitChanged()
        {
            if (_needRefresh == true)
            {
                UpdateKeyStrokeUI();
                _needRefresh = false;
            }
        }

        #region Product Images

        /// <summary>
        /// While the tab is active, reloads the stats view when a Parent, Child, LayoutXML or
        /// PropertyXML image changes for the selected device. Other image kinds, other devices and
        /// an inactive tab are ignored. Unlike UpdateKeyStrokeUI, this path leaves the sharing
        /// state unchanged.
        /// </summary>
        private void rzProductImageStateChange(object sender, EventArgs e)
        {
            ProductImage productimage = sender as ProductImage;
            if (_IsActive == true)
            {
                ComboBoxItem item = rzHeader.RzSelectedDeviceItem;
                if (item == null)
                    return;
                DeviceDescriptor dd = item.Tag as DeviceDescriptor;
                if (dd == null)
                    return;

                if (productimage.Imagetype == RzImageType.Parent ||
                    productimage.Imagetype == RzImageType.Child ||
                    productimage.Imagetype == RzImageType.LayoutXML ||
                    productimage.Imagetype == RzImageType.PropertyXML)
                {
                    if (productimage.dd == dd)
                    {
                        if (!PopulateDeviceStatsSingle(dd))
                        {
                            NoDataToDisplay(dd);
                        }
                    }
                }
            }
        }
        #endregion

    }
}
