/*
 * Fills a stats panel for a device that is not a mouse or keyboard. Four counters and two
 * uppercased titles pass straight through to named child controls, and the device image is loaded
 * from a file path. The base class is set up in the constructor before any property is used.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Stats panel of a device that is neither mouse, keyboard nor keypad: clicks, keystrokes, profile switches and macros.
    /// </summary>
    public partial class ZenmeMexPanelGeneric : ZenmeMexPanelBase
    {
        private string _StatsImagePath = "";

        /// <summary>
        /// The order matters: the named children exist only after InitializeComponent, and the
        /// base-class setup and SetControls work on them.
        /// </summary>
        public ZenmeMexPanelGeneric()
        {
            InitializeComponent();

            InitializeStatsPanel();

            SetControls(txtHoursPlayed);
        }

        public string ZenmeMexClicks
        {
            get { return zenmeMexClicks.Value; }
            set { zenmeMexClicks.Value = value; }
        }

        public string ZenmeMexKeystrokes
        {
            get { return zenmeMexKeystrokes.Value; }
            set { zenmeMexKeystrokes.Value = value; }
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
            // A null value throws here, because ToUpper is called on it. The getter returns the
            // uppercased text, not the string that was passed in.
            set { txtGameTitle.Text = value.ToUpper(); }
        }

        public string ZenmeMexDeviceName
        {
            get { return txtDeviceName.Text; }
            set { txtDeviceName.Text = value.ToUpper(); }
        }

        public string StatsImagePath
        {
            get { return _StatsImagePath; }
            set
            {
                // The path is stored even when no file is there, so the getter can return a path
                // whose image was never shown.
                _StatsImagePath = value;
                // When the file is missing, the image from the previous path stays on screen.
                if (File.Exists(value))
                {
                    BitmapSource bi = RzUiHelper.LoadImageFromHBitmap(value);
                    imgDevice.Source = bi;
                }
            }
        }
    }
}
