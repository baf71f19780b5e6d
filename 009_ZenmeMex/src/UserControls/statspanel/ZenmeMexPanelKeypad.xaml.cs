/*
 * Stats panel for a keypad device. The keystroke, distance, macro, profile-switch and keymap
 * properties pass strings straight to child value controls, while the game title and device name
 * are shown upper-cased. The device image is read from a file path, and a successful load hides
 * the loading overlay. DisplayImageFailedToLoad shows a localized failure message instead.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing.Imaging;
using Ixtelin.DataTracking.Common;
using Ixtelin.Wpf.Localization;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for ZenmeMexPanelKeypad.xaml
    /// </summary>
    public partial class ZenmeMexPanelKeypad : ZenmeMexPanelBase
    {
        public ZenmeMexPanelKeypad()
        {
            InitializeComponent();

            // Set the up the base object.
            InitializeStatsPanel();

            // Runs after InitializeComponent and the base setup, so txtHoursPlayed already exists
            // when it is registered with the base panel.
            SetControls(txtHoursPlayed);
        }

        public string ZenmeMexKeystrokes
        {
            get { return zenmeMexKeystrokes.Value; }
            set { zenmeMexKeystrokes.Value = value; }
        }

        public string ZenmeMexKeystrokeDistance
        {
            get { return zenmeMexKeystrokeDistance.Value; }
            set { zenmeMexKeystrokeDistance.Value = value; }
        }

        public string ZenmeMexMacros
        {
            get { return zenmeMexMacros.Value; }
            set { zenmeMexMacros.Value = value; }
        }

        public string ZenmeMexProfileSwitches
        {
            get { return zenmeMexProfileSwitches.Value; }
            set { zenmeMexProfileSwitches.Value = value; }
        }

        public string ZenmeMexKeymaps
        {
            get { return zenmeMexKeymaps.Value; }
            set { zenmeMexKeymaps.Value = value; }
        }

        public string ZenmeMexGameTitle
        {
            get { return txtGameTitle.Text; }
            // The text is stored upper-cased, so the getter returns the upper-case form, not the
            // string that was set.
            set { txtGameTitle.Text = value.ToUpper(); }
        }

        public string ZenmeMexDeviceName
        {
            get { return txtDeviceName.Text; }
            set { txtDeviceName.Text = value.ToUpper(); }
        }

        /// <summary>
        /// Write-only: changes how the distance child control shows its value.
        /// </summary>
        public bool IsMetric
        {
            set { zenmeMexKeystrokeDistance.IsMetric = value; }
        }
        string _StatsImagePath = "";
        public string StatsImagePath
        {
            get { return _StatsImagePath; }
            set
            {
                SetDeviceImage(value);
            }
        }

        /// <summary>
        /// A path with no existing file returns silently and leaves the loading overlay showing.
        /// Otherwise the loaded image replaces the current one and the overlay is hidden.
        /// </summary>
        public void SetDeviceImage(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            BitmapSource bi = RzUiHelper.LoadImageFromHBitmap(path);
            imgDevice.Source = bi;
            LoadingGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// True shows the localized IMAGE_FAILED_TO_LOAD text and hides the loading overlay. False
        /// hides the message but leaves the overlay as it is.
        /// </summary>
        public void DisplayImageFailedToLoad(bool status)
        {
            if (status)
            {
                ImageFailedToLoad.Visibility = Visibility.Visible;
                ImageFailedToLoad.Text = LocalizationManager.ResourceManager.GetString("IMAGE_FAILED_TO_LOAD");
                LoadingGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Hidden keeps the message's layout space, so the surrounding layout does not
                // shift.
                ImageFailedToLoad.Visibility = Visibility.Hidden;
            }
        }
    }
}
