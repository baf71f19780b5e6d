namespace ZenmeMex.UserControls
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    using Ixtelin.Wpf.Localization;

    public class ZenmeMexPanelMouse : ZenmeMexPanelBase, IComponentConnector
    {
        #region Controls
        internal Grid ScreenShotGrid;
        internal Image imgDevice;
        internal Grid LoadingGrid;
        internal RzLoadingAnimation rzLoading;
        internal TextBlock ImageFailedToLoad;

        internal StackPanel stackPanel1;
        internal StackPanel panelTop;
        internal ZenmeMexWidgetControl zenmeMexMouseClicks;
        internal ZenmeMexWidgetControl zenmeMexDistance;
        internal ZenmeMexWidgetControl zenmeMexWheelRotation;

        internal StackPanel panelBottom;
        internal ZenmeMexWidgetControl zenmeMexProfileSwitches;
        internal ZenmeMexWidgetControl zenmeMexMacros;
        internal ZenmeMexWidgetControl zenmeMexKeymaps;

        internal StackPanel stackPanel3;
        internal TextBlock txtGameTitle;
        internal TextBlock txtHoursPlayed;

        internal StackPanel stackPanel2;
        internal TextBlock textBlock2;
        internal TextBlock txtDeviceName;
        #endregion

        private bool _contentLoaded;

        public ZenmeMexPanelMouse()
        {
            this.InitializeComponent();

            InitializeStatsPanel();

            SetControls(txtHoursPlayed);
        }

        private string _StatsImagePath = "";

        public string ZenmeMexClicks
        {
            get { return zenmeMexMouseClicks.Value; }
            set { zenmeMexMouseClicks.Value = value; }
        }

        public string ZenmeMexDistance
        {
            get { return zenmeMexDistance.Value; }
            set { zenmeMexDistance.Value = value; }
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

        public string ZenmeMexWheelRotation
        {
            get { return zenmeMexWheelRotation.Value; }
            set { zenmeMexWheelRotation.Value = value; }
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

        public bool IsMetric
        {
            set
            {
                zenmeMexDistance.IsMetric = value;
                zenmeMexWheelRotation.IsMetric = value;
            }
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
            if (!File.Exists(path))
            {
                return;
            }

            BitmapSource bitMapSource = RzUiHelper.LoadImageFromHBitmap(path);
            imgDevice.Source = bitMapSource;
            LoadingGrid.Visibility = Visibility.Collapsed;
        }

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
                ImageFailedToLoad.Visibility = Visibility.Hidden;
            }
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded) return;

            _contentLoaded = true;
            Uri resourceLocator = new Uri("/ZenmeMex;component/usercontrols/statspanel/zenmemexpanelmouse.xaml", UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate _CreateDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        #region INTERFACE LIST MIN
        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.ScreenShotGrid = (Grid)target;
                    return;

                case 2:
                    this.imgDevice = (Image)target;
                    return;

                case 3:
                    this.LoadingGrid = (Grid)target;
                    return;

                case 4:
                    this.rzLoading = (RzLoadingAnimation)target;
                    return;

                case 5:
                    this.ImageFailedToLoad = (TextBlock)target;
                    return;

                case 6:
                    this.stackPanel1 = (StackPanel)target;
                    return;

                case 7:
                    this.panelTop = (StackPanel)target;
                    return;

                case 8:
                    this.zenmeMexMouseClicks = (ZenmeMexWidgetControl)target;
                    return;

                case 9:
                    this.zenmeMexDistance = (ZenmeMexWidgetControl)target;
                    return;

                case 10:
                    this.zenmeMexWheelRotation = (ZenmeMexWidgetControl)target;
                    return;

                case 11:
                    this.panelBottom = (StackPanel)target;
                    return;

                case 12:
                    this.zenmeMexProfileSwitches = (ZenmeMexWidgetControl)target;
                    return;

                case 13:
                    this.zenmeMexMacros = (ZenmeMexWidgetControl)target;
                    return;

                case 14:
                    this.zenmeMexKeymaps = (ZenmeMexWidgetControl)target;
                    return;

                case 15:
                    this.stackPanel3 = (StackPanel)target;
                    return;

                case 0x10:
                    this.txtGameTitle = (TextBlock)target;
                    return;

                case 0x11:
                    this.txtHoursPlayed = (TextBlock)target;
                    return;

                case 0x12:
                    this.stackPanel2 = (StackPanel)target;
                    return;

                case 0x13:
                    this.textBlock2 = (TextBlock)target;
                    return;

                case 20:
                    this.txtDeviceName = (TextBlock)target;
                    return;
            }
            this._contentLoaded = true;
        }
        #endregion
    }
}
