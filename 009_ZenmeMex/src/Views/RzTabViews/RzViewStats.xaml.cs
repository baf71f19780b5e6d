/*
 * Shows per-device usage statistics for the active game, either as a list of all devices or as a
 * detailed panel for one device. The header's device selector drives the choice: entry 0 routes to
 * PopulateDeviceStatsList and any other entry to PopulateDeviceStatsSingle. Both read statistics
 * through the host's manager for the header's selected history and show zeros when nothing was
 * recorded. Host events either rebuild the current view at once or set a flag that
 * RefreshIfSystemOfUnitChanged consumes later. Sharing captures the single-device panel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.FrontEnd;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.Sharing.UI;
using Ixtelin.Wpf.Localization;
using ZenmeMex.UserControls;

namespace ZenmeMex.Views
{
    /// <summary>
    /// Interaction logic for RzViewStats.xaml
    /// </summary>
    public partial class RzViewStats : RzTabViewBase
    {
        /// <summary>
        /// Set by the unit-system event and by UpdateLanguage. RefreshIfSystemOfUnitChanged
        /// rebuilds the shown view only while this is true, then clears it.
        /// </summary>
        private bool _needRefresh = false;

        public RzViewStats()
        {
            InitializeComponent();

            Background = Brushes.Transparent;

            // Empties the list panel and the single-device grid so nothing shows until one of the
            // populate methods fills them.
            pnlDeviceStatsList.Children.Clear();
            gridStatsSingleDevice.Children.Clear();
        }

        #region Base Methods
        public override void SetReferenceView(IRzViewHost host)
        {
            // The base call must come first because it stores the host that the subscriptions
            // below dereference. Each call adds another subscription to both events, and nothing
            // in this class removes them.
            base.SetReferenceView(host);

            if (_Host.ProductImageManager != null)
            {
                _Host.ProductImageManager.OnProductBitmapStateChanged += new EventHandler(rzProductImageStateChange);
            }

            if (_Host.TheManager != null)
            {
                _Host.TheManager.OnSystemOfUnitsChange += new EventHandler(rzViewStats_OnSystemOfUnitsChange);
            }

        }
		
        /// <summary>
        /// An inactive tab skips this work; ActivateView(true) runs the same two steps when the tab
        /// is shown.
        /// </summary>
        public override void OnGameSelected()
        {
            if (_IsActive)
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
        /// Sets the flag directly rather than through the base, with the same effect. On activation
        /// it animates the tab in and refills the history entries and the device selector, so
        /// changes made while hidden are picked up.
        /// </summary>
        public override void ActivateView(bool active)
        {
            _IsActive = active;
            if (active)
            {
                RzViewHelper.AnimateActivateViewTab(this, false);
                PopulateHistory(rzHeader, false);
                PopulateDeviceSelector_Stats();
            }
        }
        /// <summary>
        /// Nothing is shared without an active game. Any type other than None first refreshes the
        /// cached screenshot. File also calls UpdateScreenShot before saving through ShareToFile
        /// with the statistics suffix. The social types pass a title plus uploading, success and
        /// failure messages, each formatted with the game's display name. Types not listed only get
        /// the screenshot refresh.
        /// </summary>
        public override void Share(RzSharingTypes sharetype)
        {
            GameItem game = GetActiveGame();

            if (game == null)
                return;

            if (sharetype != RzSharingTypes.None)
            {
                UpdateScreenShot();
            }

            switch (sharetype)
            {
                case RzSharingTypes.File:
                    UpdateScreenShot();
                    RzViewHelper.ShareToFile(GetActiveGame(), FileDefinitions.STATISTICSSUFFIX);
                    break;
                case RzSharingTypes.Facebook:
                    RzViewHelper.ShareToSocialMedia(_Host, sharetype, LocalizationManager.ResourceManager.GetString("PUBLISH_TO_FACEBOOK_nc"),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_STATS_text"), game.DisplayName),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_STATS_text"), game.DisplayName),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_STATS_text"), game.DisplayName));

                    break;
                case RzSharingTypes.Twitter:
                    RzViewHelper.ShareToSocialMedia(_Host, sharetype, LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TWITTER_nc"),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_STATS_text"), game.DisplayName),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_STATS_text"), game.DisplayName),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_STATS_text"), game.DisplayName));
                    break;
                case RzSharingTypes.SinaWeibo:
                    RzViewHelper.ShareToSocialMedia(_Host, sharetype, LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TWITTER_nc"),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_STATS_text"), game.DisplayName),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_STATS_text"), game.DisplayName),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_STATS_text"), game.DisplayName));
                    break;
                case RzSharingTypes.TencentWeibo:
                    RzViewHelper.ShareToSocialMedia(_Host, sharetype, LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TWITTER_nc"),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_STATS_text"), game.DisplayName),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_STATS_text"), game.DisplayName),
                                                        String.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_STATS_text"), game.DisplayName));
                    break;
            }

        }

        /// <summary>
        /// Captures the inner element of the single-device panel. It reads
        /// gridStatsSingleDevice.Children[0] as the panel type for the device type, so it depends
        /// on PopulateDeviceStatsSingle having built that panel for this same device. No screenshot
        /// is taken without a game, a selected item or a DeviceDescriptor tag, or for types other
        /// than keyboard, keypad and mouse.
        /// </summary>
        public override void UpdateScreenShot()
        {
            GameItem game = GetActiveGame();

            if (game == null)
                return;

            ComboBoxItem cbitem = rzHeader.RzSelectedDeviceItem;

            if (cbitem == null)
                return;

            DeviceDescriptor dd = cbitem.Tag as DeviceDescriptor;

            if (dd == null)
                return;

            FrameworkElement fwElem = null;
            switch (dd.DeviceType)
            {
                case RzDeviceType.Keyboard:
                    ZenmeMexPanelKeyboard kbPanel = gridStatsSingleDevice.Children[0] as ZenmeMexPanelKeyboard;
                    fwElem = kbPanel.stackPanel1;
                    break;
                case RzDeviceType.Keypad:
                    ZenmeMexPanelKeypad kpPanel = gridStatsSingleDevice.Children[0] as ZenmeMexPanelKeypad;
                    fwElem = kpPanel.ScreenShotGrid;
                    break;
                case RzDeviceType.Mouse:
                    ZenmeMexPanelMouse mousePanel = gridStatsSingleDevice.Children[0] as ZenmeMexPanelMouse;
                    fwElem = mousePanel.ScreenShotGrid;
                    break;
                default:
                    break;
            }

            //update the screen shot now
            if (fwElem != null)
            {
                // The fixed rectangle and scale go unchanged to the helper, together with the
                // upper-cased game and device names and the localized stats label.
                Rect r = new Rect(0, 0, 752, 423);
                double scale = 0.85;

                RzUiHelper.UpdateScreenShotCacheWithDimensions(fwElem, game.DisplayName.ToUpper(),
                LocalizationManager.ResourceManager.GetString("STATS"), dd.Name.ToUpper(), r, scale); 
            }
        }
        public override void CancelAllProcessing()
        {
        }

        public override void UpdateGameSettings()
        {
        }
        public override void HandleFileChanges()
        {
        }
        /// <summary>
        /// Refills the history entries for the new language, then forces the flag so the call below
        /// always rebuilds the current view and unit-dependent values follow a locale change.
        /// </summary>
        public override void UpdateLanguage()
        {
            base.UpdateLanguage();
            PopulateHistory(rzHeader, false);

            _needRefresh = true;
            //to handle SystemofUnits change
            //when locale change is done
            RefreshIfSystemOfUnitChanged();
        }
        public override void SetDemoMode(bool isdemo)
        {
            // Demo mode disables the header, which also clears its history and device text, and
            // swaps the stats contents for the no-data panel. Leaving demo mode reverses both.
            EnableHeader(!isdemo, rzHeader);
            if (isdemo)
            {
                pnlNoData.Visibility = Visibility.Visible;
                pnlStatsContents.Visibility = Visibility.Hidden;
            }
            else
            {
                pnlNoData.Visibility = Visibility.Hidden;
                pnlStatsContents.Visibility = Visibility.Visible;
            }
        }
        #endregion Base Methods

        #region UI Event Handlers
        /// <summary>
        /// Index 0 is the all-devices entry and shows the list. Any other index shows the
        /// single-device panel, provided an item is actually selected.
        /// </summary>
        void rzHeader_OnRzSelectedChanged(object sender, EventArgs e)
        {
            //parameters have changed we need to regenerate the report
            if (rzHeader.RzSelectedDeviceIndex == 0)
            {
                    PopulateDeviceStatsList();
            }
            else
            {
                if (rzHeader.RzSelectedDeviceItem == null)
                    return;
                PopulateDeviceStatsSingle();
            }
        }
        void rzViewStats_OnSystemOfUnitsChange(object sender, EventArgs e)
        {
            // Only marks the view stale; the rebuild waits for RefreshIfSystemOfUnitChanged.
            _needRefresh = true;
        }

        void zenmeMexDisplayItem_Click(object sender, EventArgs e)
        {
            RzDeviceStatsDisplayItemControl rzitemcontrol = sender as RzDeviceStatsDisplayItemControl;
            // The Tag is the 1-based position set in PopulateDeviceStatsList. It lines up with the
            // selector index because both walk the manager's Devices in order and the selector
            // keeps the all-devices entry at 0. For example, the second device has Tag 2 and
            // selects index 2.
            int index = (int)rzitemcontrol.Tag;

            rzHeader.RzSelectedDeviceIndex = index;
        }
        #endregion UI Event Handlers

        #region Helper Methods
        /// <summary>
        /// Uses the same routing as the selection handler. When a device index is set but no item
        /// is selected, it returns before clearing the flag, so a later call tries again.
        /// </summary>
        public void RefreshIfSystemOfUnitChanged()
        {
            if (_needRefresh)
            {
                if (rzHeader.RzSelectedDeviceIndex == 0)
                {
                    PopulateDeviceStatsList();
                }
                else
                {
                    if (rzHeader.RzSelectedDeviceItem == null)
                        return;
                    PopulateDeviceStatsSingle();
                }
                _needRefresh = false;
            }
        }

        private void PopulateDeviceSelector_Stats()
        {
            // Records whether the previously selected device was found again; it decides the
            // fallback to index 0 at the end.
            bool restoreindex = false;
            //preserve the selected index
            ComboBoxItem itemselected = rzHeader.RzSelectedDeviceItem;

            // Keeps the existing first entry, the all-devices item, and drops the rest; the
            // selector must hold at least that one item. Without an active game the method stops
            // after this with only that entry and leaves the index as it was.
            ComboBoxItem allDeviceItem = rzHeader.RzDeviceSelector.Items[0] as ComboBoxItem;
            rzHeader.RzDeviceSelector.Items.Clear();
            rzHeader.RzDeviceSelector.Items.Add(allDeviceItem);

            GameItem game = GetActiveGame();
            if (game == null)
                return;

            {
                int index = 0;

                // The index is incremented before the comparison, so the first device sits at
                // selector index 1, matching the list's Tag numbering. A device is reselected when
                // its name matches the old item's Content; if several match, the last one wins.
                foreach (DeviceDescriptor dd in _Host.TheManager.Devices)
                {
                    {
                        _Host.ProductImageManager.GetProductImages(dd);
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = dd.Name;
                        item.Tag = dd;
                        rzHeader.RzDeviceSelector.Items.Add(item);
                        index++;
                        if (itemselected != null && itemselected.Content == item.Content)
                        {
                            rzHeader.RzSelectedDeviceIndex = index;
                            restoreindex = true;
                        }
                    }
                }
            }

            // If the previous device is gone, or nothing was selected, the selector falls back to
            // the all-devices entry.
            if (!restoreindex)
                rzHeader.RzSelectedDeviceIndex = 0;
        }
        /// <summary>
        /// Shows the grid and hides the list, then clears the grid before any check. A missing
        /// item, game or descriptor therefore leaves the grid empty and sharing unchanged.
        /// </summary>
        private void PopulateDeviceStatsSingle()
        {
            StatisticsItem dat = null;
            GameStats gamedata = null;
            StatsData data = null;

            gridStatsSingleDevice.Visibility = Visibility.Visible;
            pnlStatsAllDevices.Visibility = Visibility.Hidden;


            gridStatsSingleDevice.Children.Clear();

            ComboBoxItem item = rzHeader.RzSelectedDeviceItem;

            if (item == null)
                return;

            GameItem game = GetActiveGame();

            if (game == null)
                return;

            DeviceDescriptor dd = item.Tag as DeviceDescriptor;
            if (dd == null)
                return;
    


            // Statistics come from the manager per device, then per game name. For the all-games
            // entry with last-session history, the most recently updated game's name is used
            // instead. If the manager returns no such game, the all-games name stays.
            dat = _Host.TheManager.GetStatistics(dd);

            if (dat != null)
            {
                string gamename = game.DisplayName;
                if (game.IsAllGames && rzHeader.RzSelectedHistory == HistoryTypes.LastSession)
                {
                    GameItem gameitem = _Host.TheManager.GetLatestUpdatedGame();
                    if(gameitem != null)
                        gamename = gameitem.DisplayName;
                }
                gamedata = dat.GetStatistics(gamename);
            }            

            // Stays 0 when no figures exist for this game, which keeps sharing disabled below.
            // Otherwise the helper picks the figures for the header's history, and CopyDeviceData
            // completes them from the descriptor before the hours are read.
            double totalhoursplayed = 0;
            if (gamedata != null)
            {
                data = RzUiHelper.GetActiveHistoryStatsData(gamedata, rzHeader);
                RzUiHelper.CopyDeviceData(ref data, dd);
                totalhoursplayed = data.TotalHours;
            }

            // Builds one panel per device type, each given the name, game title, image path and
            // hours. Keyboard, keypad and mouse panels also get the unit system and show a failure
            // state when their image failed to load. Missing data shows as zeros.
            switch (dd.DeviceType)
            {
                case RzDeviceType.Mouse:
                    ZenmeMexPanelMouse mousePanel = new ZenmeMexPanelMouse();
                    mousePanel.ZenmeMexDeviceName = dd.Name;
                    mousePanel.ZenmeMexGameTitle = game.DisplayName;
                    mousePanel.StatsImagePath = dd.ImagePath.imgPath;
                    mousePanel.IsMetric = _Host.TheManager.IsMetric;
                    mousePanel.SetHoursPlayed(totalhoursplayed);

                    if (dd.ImagePath.imgStatus == RzImageStatus.Failed)
                    {
                        mousePanel.DisplayImageFailedToLoad(true);
                    }
                    // Mice without keymap support hide the keymaps display.
                    if (!dd.HasKeymapSupport)
                    {
                        mousePanel.zenmeMexKeymaps.Visibility = Visibility.Hidden;
                    }

                    if (data != null)
                    {
                        mousePanel.ZenmeMexClicks = "" + data.Clicks;
                        mousePanel.ZenmeMexProfileSwitches = "" + data.Profiles;
                        mousePanel.ZenmeMexMacros = "" + data.Macros;
                        mousePanel.ZenmeMexDistance = "" + data.MouseDistanceValue;
                        mousePanel.ZenmeMexWheelRotation = "" + data.WheelRotation;
                        mousePanel.ZenmeMexKeymaps = "" + data.Keymaps; 
                    }
                    else
                    {
                        mousePanel.ZenmeMexClicks = "0";
                        mousePanel.ZenmeMexProfileSwitches = "0";
                        mousePanel.ZenmeMexMacros = "0";
                        mousePanel.ZenmeMexDistance = "0";
                        mousePanel.ZenmeMexWheelRotation = "0";
                        mousePanel.ZenmeMexKeymaps = "0";
                    }

                    gridStatsSingleDevice.Children.Add(mousePanel);
                    break;
                case RzDeviceType.Keyboard:
                    ZenmeMexPanelKeyboard kbPanel = new ZenmeMexPanelKeyboard();
                    kbPanel.ZenmeMexDeviceName = dd.Name;
                    kbPanel.ZenmeMexGameTitle = game.DisplayName;
                    kbPanel.StatsImagePath = dd.ImagePath.imgPath;
                    kbPanel.IsMetric = _Host.TheManager.IsMetric;
                    kbPanel.SetHoursPlayed(totalhoursplayed);
					


                    if (dd.ImagePath.imgStatus == RzImageStatus.Failed)
                    {
                        kbPanel.DisplayImageFailedToLoad(true);
                    }

                    if (data != null)
                    {
                        kbPanel.ZenmeMexKeystrokes = "" + data.Keystrokes;
                        kbPanel.ZenmeMexProfileSwitches = "" + data.Profiles;
                        kbPanel.ZenmeMexMacros = "" + data.Macros;
                        kbPanel.ZenmeMexKeystrokeDistance = "" + data.KeysDistance;
                    }
                    else
                    {
                        kbPanel.ZenmeMexKeystrokes = "0";
                        kbPanel.ZenmeMexProfileSwitches = "0";
                        kbPanel.ZenmeMexMacros = "0";
                        kbPanel.ZenmeMexKeystrokeDistance = "0";
                    }

                    gridStatsSingleDevice.Children.Add(kbPanel);
                    break;
                case RzDeviceType.Keypad:
                    ZenmeMexPanelKeypad kpPanel = new ZenmeMexPanelKeypad();
                    kpPanel.ZenmeMexDeviceName = dd.Name;
                    kpPanel.ZenmeMexGameTitle = game.DisplayName;
                    kpPanel.StatsImagePath = dd.ImagePath.imgPath;
                    kpPanel.IsMetric = _Host.TheManager.IsMetric;
                    kpPanel.SetHoursPlayed(totalhoursplayed);

                    if (dd.ImagePath.imgStatus == RzImageStatus.Failed)
                    {
                        kpPanel.DisplayImageFailedToLoad(true);
                    }

                    if (data != null)
                    {
                        kpPanel.ZenmeMexKeystrokes = "" + data.Keystrokes;
                        kpPanel.ZenmeMexProfileSwitches = "" + data.Profiles;
                        kpPanel.ZenmeMexMacros = "" + data.Macros;
                        kpPanel.ZenmeMexKeystrokeDistance = "" + data.KeysDistance;
                        kpPanel.ZenmeMexKeymaps = "" + data.Keymaps;
                    }
                    else
                    {
                        kpPanel.ZenmeMexKeystrokes = "0";
                        kpPanel.ZenmeMexProfileSwitches = "0";
                        kpPanel.ZenmeMexMacros = "0";
                        kpPanel.ZenmeMexKeystrokeDistance = "0";
                        kpPanel.ZenmeMexKeymaps = "0";
                    }

                    gridStatsSingleDevice.Children.Add(kpPanel);
                    break;
                default:
                    {
                        // Unknown types get a generic panel without the unit setting or
                        // image-failure state. Its counters are left unset when there is no data.
                        ZenmeMexPanelGeneric unknownPanel = new ZenmeMexPanelGeneric();
                        unknownPanel.ZenmeMexDeviceName = dd.Name;
                        unknownPanel.ZenmeMexGameTitle = game.DisplayName;
                        unknownPanel.StatsImagePath = dd.ImagePath.imgPath;
                        unknownPanel.SetHoursPlayed(totalhoursplayed);

                        if (data != null)
                        {
                            unknownPanel.ZenmeMexClicks = data.Clicks.ToString();
                            unknownPanel.ZenmeMexKeystrokes = data.Keystrokes.ToString();
                            unknownPanel.ZenmeMexProfileSwitches = data.Profiles.ToString();
                            unknownPanel.ZenmeMexMacros = data.Macros.ToString();
                        }

                        gridStatsSingleDevice.Children.Add(unknownPanel);
                        break;
                    }
            }
            // Sharing is offered only when some play time was recorded for this device and
            // history.
            _Host.EnableSharing(totalhoursplayed > 0);
        }

        private void PopulateDeviceStatsList()
        {
            // Hides the single-device grid, shows the list and rebuilds one item per device using
            // the same statistics lookup as the single view. Without an active game the list stays
            // empty and sharing is left as it was; otherwise sharing is always disabled for the
            // list.
            gridStatsSingleDevice.Visibility = Visibility.Hidden;
            pnlStatsAllDevices.Visibility = Visibility.Visible;

            pnlDeviceStatsList.Children.Clear();

            GameItem game = GetActiveGame();

            if (game == null)
                return;

            int i = 1;


            StatisticsItem dat = null;
            GameStats gamedata = null;
            StatsData data = null;
            foreach (DeviceDescriptor dd in _Host.TheManager.Devices)
            {
                // Reset for each device so one device's figures never carry over to a device that
                // has no statistics.
                dat = null;
                gamedata = null;
                data = null;
                dat = _Host.TheManager.GetStatistics(dd);

                if (dat != null)
                {
                    string gamename = game.DisplayName;
                    if (game.IsAllGames && rzHeader.RzSelectedHistory == HistoryTypes.LastSession)
                    {
                        GameItem gameitem = _Host.TheManager.GetLatestUpdatedGame();
                        if (gameitem != null)
                            gamename = gameitem.DisplayName;
                    }
                    gamedata = dat.GetStatistics(gamename);
                }

                if (gamedata != null)
                {
                    data = RzUiHelper.GetActiveHistoryStatsData(gamedata, rzHeader);
                    RzUiHelper.CopyDeviceData(ref data, dd);
                }

                RzDeviceStatsDisplayItemControl deviceitem = new RzDeviceStatsDisplayItemControl();
                deviceitem.SetDeviceType(dd.DeviceType, dd.HasKeymapSupport);

                deviceitem.RzDeviceName = dd.Name;
                deviceitem.ZenmeMexImageFilePath = dd.ThumbPath.imgPath;
                deviceitem.IsMetric = _Host.TheManager.IsMetric;

                
                // Clicking an item selects the matching device in the header through
                // zenmeMexDisplayItem_Click.
                deviceitem.Click += new EventHandler(zenmeMexDisplayItem_Click);

                if (dd.ThumbPath.imgStatus == RzImageStatus.Failed)
                {
                    deviceitem.DisplayImageFailedToLoad(true);
                }

                if (data != null)
                {
                    deviceitem.ZenmeMexClicks = "" + data.Clicks;
                    deviceitem.ZenmeMexKeystrokes = "" + data.Keystrokes;
                    deviceitem.ZenmeMexProfileSwitches = "" + data.Profiles;
                    deviceitem.ZenmeMexMacros = "" + data.Macros;
                    deviceitem.ZenmeMexDistance = "" + data.MouseDistanceValue;
                    deviceitem.ZenmeMexKeystrokeDistance = "" + data.KeysDistance;
                    deviceitem.ZenmeMexMousewheel = "" + data.WheelRotation;
                    deviceitem.ZenmeMexKeymaps = "" + data.Keymaps;
                }
                else
                {
                    deviceitem.ZenmeMexClicks = "0";
                    deviceitem.ZenmeMexKeystrokes = "0";
                    deviceitem.ZenmeMexProfileSwitches = "0";
                    deviceitem.ZenmeMexMacros = "0";
                    deviceitem.ZenmeMexDistance = "0";
                    deviceitem.ZenmeMexKeystrokeDistance = "0";
                    deviceitem.ZenmeMexMousewheel = "0";
                    deviceitem.ZenmeMexKeymaps = "0";
                }
                // Positions start at 1 because selector index 0 is the all-devices entry.
                deviceitem.Tag = i;
                pnlDeviceStatsList.Children.Add(deviceitem);
                i++;
            }

            _Host.EnableSharing(false);
        }


        /// <summary>
        /// Image updates matter only while the tab is active. The list is rebuilt for selector or
        /// PropertyXML images of any device. The single view is rebuilt only for Parent or
        /// PropertyXML images whose descriptor is the selected device's own instance.
        /// </summary>
        void rzProductImageStateChange(object sender, EventArgs e)
        {
            ProductImage pImage = sender as ProductImage;
            if(_IsActive)
            {
                //update stats all device or device with thumb enabled
                if (rzHeader.RzSelectedDeviceIndex == 0)
                {
                    if(pImage.Imagetype == RzImageType.selector || pImage.Imagetype == RzImageType.PropertyXML)
                        PopulateDeviceStatsList();
                }
                //update single device with image enable case
                else
                {
                    ComboBoxItem item = rzHeader.RzSelectedDeviceItem;
                    if (item == null)
                        return;

                    DeviceDescriptor dd = item.Tag as DeviceDescriptor;
                    if (dd == null)
                        return;

                    if (pImage.Imagetype == RzImageType.Parent || pImage.Imagetype == RzImageType.PropertyXML)
                    {
                        if (pImage.dd == dd)
                        {
                            PopulateDeviceStatsSingle();
                        }                              
                    }
                }
            }
        }

        #endregion Helper Methods


    }
}
