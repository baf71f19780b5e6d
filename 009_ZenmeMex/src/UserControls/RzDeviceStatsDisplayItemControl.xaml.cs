using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.ComponentModel;
using Ixtelin.Wpf.Localization;
using Ixtelin.DataTracking;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for RzDeviceStatsDisplayItemControl.xaml
    /// </summary>
    public partial class RzDeviceStatsDisplayItemControl : UserControl
    {
        #region member variables
        /// <summary>
        /// Backing delegate of Click; changed only through the compare-and-retry accessors below.
        /// </summary>
        private EventHandler click;
        /// <summary>
        /// Set by a left press on this control and cleared on each release; a release raises Click
        /// only while it is set.
        /// </summary>
        private bool IsMouseDown = false;

        private string _DeviceName = "Ixtelin";

        private string _DeviceThumbPath = "";

        [Browsable(true)]
        private double _StatsFontSize = 14;

        private string _StatsImageFilePath = "";

        private bool _isMetric = false; 
        #endregion

        public RzDeviceStatsDisplayItemControl()
        {
            InitializeComponent();

            // NaN lets the control size to its content instead of a fixed height.
            this.Height = double.NaN;
            this.VerticalAlignment = VerticalAlignment.Top;

        }

        #region properties
        public string RzDeviceName
        {
            get { return _DeviceName; }
            set
            {
                _DeviceName = value;
                txtDeviceName.Text = _DeviceName;
            }
        }

        #endregion properties

        #region events

        public event EventHandler Click
        {
            // Delegates are immutable, so each add builds a new one and swaps it in only if click
            // still holds the value it read. If another thread changed it meanwhile, the loop
            // retries with the newer value.
            add
            {
                EventHandler handler = click;
                EventHandler comparand;

                do
                {
                    comparand = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref click, comparand + value, comparand);
                }
                while (handler != comparand);
            }
            // Same compare-and-retry loop as add, removing instead of combining.
            remove
            {
                EventHandler handler = click;
                EventHandler comparand;

                do
                {
                    comparand = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref click, comparand - value, comparand);
                }
                while (handler != comparand);
            }
        }
        #endregion events

        #region overridden functions

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            
            IsMouseDown = true;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            base.OnMouseLeftButtonUp(e);

            if (IsMouseDown && click != null)
            {
                click(this, new EventArgs());
            }


            IsMouseDown = false;

        }

        #endregion overridden functions

        #region event handlers

        /// <summary>
        /// Marking the press handled stops it bubbling to parent elements; the preview overrides
        /// above still see it first.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        #endregion event handlers

        #region helpers

        /// <summary>
        /// A missing file is ignored: the previous picture, path and loading indicator stay as they
        /// were. ZenmeMexImageFilePath therefore returns the last path that existed.
        /// </summary>
        private void SetDeviceThumb(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            _StatsImageFilePath = path;

            BitmapSource bmp = RzUiHelper.LoadImageFromHBitmap( path);

            imgDeviceThumb.Source = bmp;

            LoadingGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// True shows the localized failure text and removes the loading indicator; false only
        /// hides the text.
        /// </summary>
        public void DisplayImageFailedToLoad(bool status)
        {
            if (status)
            {
                ImageFailedToLoad.Visibility = System.Windows.Visibility.Visible;
                ImageFailedToLoad.Text = LocalizationManager.ResourceManager.GetString("IMAGE_FAILED_TO_LOAD");
                LoadingGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                ImageFailedToLoad.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        #endregion helpers

        #region public properties
        public string ZenmeMexClicks
        {
            set { zenmeMexClicks.RzStatValue = value; }
            get { return zenmeMexClicks.RzStatValue; }
        }
        public string ZenmeMexDistance
        {
            set 
            {
                string dist;
                string unit;
                // The unit comes from _isMetric as it is at this moment, so IsMetric must be set
                // before the distance values. Changing it later does not convert values already
                // shown.
                RzUiHelper.ConvertCmToDisplayUnit(value, out dist, out unit, _isMetric);

                zenmeMexDistance.RzStatValue = dist;
                // The unit goes on the label, so the value field shows the number only.
                zenmeMexDistance.RzStatName = txtLabelDistance.Text + unit;
            }
            get { return zenmeMexDistance.RzStatValue; }
        }
        public string ZenmeMexKeystrokes
        {
            set { zenmeMexKeystrokes.RzStatValue = value; }
            get { return zenmeMexKeystrokes.RzStatValue; }
        }
        public string ZenmeMexKeystrokeDistance
        {
            set 
            {
                string dist;
                string unit;
                RzUiHelper.ConvertCmToDisplayUnit(value, out dist, out unit, _isMetric);

                zenmeMexKeystrokeDistance.RzStatValue = dist;
                zenmeMexKeystrokeDistance.RzStatName = txtLabelKeystrokeDistance.Text + unit;
            }
            get { return zenmeMexKeystrokeDistance.RzStatValue; }
        }
        public string ZenmeMexMacros
        {
            set { zenmeMexMacros.RzStatValue = value; }
            get { return zenmeMexMacros.RzStatValue; }
        }
        public string ZenmeMexProfileSwitches
        {
            set { zenmeMexProfileSwitches.RzStatValue = value; }
            get { return zenmeMexProfileSwitches.RzStatValue; }
        }
        public string ZenmeMexKeymaps
        {
            set { zenmeMexKeymaps.RzStatValue = value; }
            get { return zenmeMexKeymaps.RzStatValue; }
        }
        public string ZenmeMexMousewheel
        {
            set 
            {
                string dist;
                string unit;
                RzUiHelper.ConvertCmToDisplayUnit(value, out dist, out unit, _isMetric);

                zenmeMexMousewheel.RzStatValue = dist;
                zenmeMexMousewheel.RzStatName = txtLabelMouseWheel.Text + unit;
            }
            get { return zenmeMexMousewheel.RzStatValue; }
        }

        public double ZenmeMexFontSize
        {
            set 
            {
                _StatsFontSize = value;
                zenmeMexClicks.FontSize = value;
                zenmeMexDistance.FontSize = value;
                zenmeMexKeystrokes.FontSize = value;
                zenmeMexKeystrokeDistance.FontSize = value;
                zenmeMexMacros.FontSize = value;
                zenmeMexProfileSwitches.FontSize = value;
                zenmeMexMousewheel.FontSize = value;
                zenmeMexKeymaps.FontSize = value;
            }
            get { return _StatsFontSize; }

        }

        public string ZenmeMexImageFilePath
        {
            set 
            {
                SetDeviceThumb(value);
            }
            get { return _StatsImageFilePath; }
        }


        /// <summary>
        /// Shows the loading indicator and a blank device picture until SetDeviceThumb loads the
        /// real one. Rows are only ever collapsed here and never made visible again, so a later
        /// call for another type keeps the rows hidden earlier.
        /// </summary>
        public void SetDeviceType(RzDeviceType type, bool hasKeymapSupport)
        {
            this.LoadingGrid.Visibility = Visibility.Visible;
            switch (type)
            {
                case RzDeviceType.Keyboard:
                    imgDeviceThumb.Source = this.imgBlankKeyboard.Source;
                    zenmeMexClicks.Visibility = Visibility.Collapsed;
                    zenmeMexDistance.Visibility = Visibility.Collapsed;
                    zenmeMexMousewheel.Visibility = Visibility.Collapsed;
                    zenmeMexKeymaps.Visibility = Visibility.Collapsed;
                    break;

                case RzDeviceType.Mouse:
                    imgDeviceThumb.Source = this.imgBlankMouse.Source;
                    zenmeMexKeystrokeDistance.Visibility = Visibility.Collapsed;
                    zenmeMexKeystrokes.Visibility = Visibility.Collapsed;
                    // Keymaps always stay for a keypad, and for a mouse only when it supports
                    // them.
                    if (!hasKeymapSupport)
                        zenmeMexKeymaps.Visibility = Visibility.Collapsed;
                    break;

                case RzDeviceType.Keypad:
                    imgDeviceThumb.Source = this.imgBlankKeypad.Source;
                    zenmeMexClicks.Visibility = Visibility.Collapsed;
                    zenmeMexDistance.Visibility = Visibility.Collapsed;
                    zenmeMexMousewheel.Visibility = Visibility.Collapsed;
                    break;

                // An unknown type keeps every row and the current picture, with the loading
                // indicator shown.
                default:
                    break;
            }
        }

        public bool IsMetric
        {
            set { _isMetric = value; }
        } 

        #endregion public properties

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.BorderBrush = Brushes.Green;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // ARGB string: alpha 0x10 is 16 of 255, so this is white at about 6% opacity.
            this.BorderBrush = (SolidColorBrush) (new BrushConverter().ConvertFrom("#10FFFFFF"));
        }

        
    }
}
