/*
 * Shows the stats panel of one keyboard. The counters and titles pass through to child controls,
 * and the image path is handed on to SetDeviceImage. That method, together with
 * DisplayImageFailedToLoad, decides when the loading overlay goes away, either on a successful
 * load or on a reported failure. IsMetric only switches the units of the distance counter.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Ixtelin.Wpf.Localization;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Stats panel of a single keyboard: keystrokes, keystroke distance, profile switches and macros over the device image.
    /// </summary>
    public partial class ZenmeMexPanelKeyboard : ZenmeMexPanelBase
    {
        /// <summary>
        /// Holds the last path that was set, whether or not the image could be loaded.
        /// </summary>
        private string _StatsImagePath = "";

        public ZenmeMexPanelKeyboard()
        {
            InitializeComponent();

            InitializeStatsPanel();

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

        public string ZenmeMexGameTitle
        {
            get { return txtGameTitle.Text; }
            set { txtGameTitle.Text = value.ToUpper(); }
        }

        public string ZenmeMexDeviceName
        {
            get { return txtDeviceName.Text; }
            set { txtDeviceName.Text = value.ToUpper(); }
        }

        /// <summary>
        /// This property is write-only. It goes straight to the distance control, so the units
        /// can't be read back from the panel.
        /// </summary>
        public bool IsMetric
        {
            set { zenmeMexKeystrokeDistance.IsMetric = value; }
        }

        public string StatsImagePath
        {
            get { return _StatsImagePath; }
            set
            {
                _StatsImagePath = value;
                SetDeviceImage(value);
            }
        }

        public void SetDeviceImage(string path)
        {
            // When the file is missing, the old image and the loading overlay both stay as they
            // are. Only a call to DisplayImageFailedToLoad(true) will then remove the overlay.
            if (!File.Exists(path))
            {
                return;
            }
            BitmapSource bi = RzUiHelper.LoadImageFromHBitmap(path);
            imgDevice.Source = bi;
            // The overlay is collapsed only after the image source has been set, so the loading
            // overlay is not removed before the image has loaded.
            LoadingGrid.Visibility = Visibility.Collapsed;
        }

        public void DisplayImageFailedToLoad(bool status)
        {
            // A true status shows the localized failure text and collapses the loading overlay, so
            // the two are never shown together.
            if (status)
            {
                ImageFailedToLoad.Visibility = Visibility.Visible;
                ImageFailedToLoad.Text = LocalizationManager.ResourceManager.GetString("IMAGE_FAILED_TO_LOAD");
                LoadingGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Hidden keeps the message's layout space. This branch leaves the loading overlay
                // as it is.
                ImageFailedToLoad.Visibility = Visibility.Hidden;
            }
        }
    }
}
