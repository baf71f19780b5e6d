using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Ixtelin.Wpf.Localization;
using ZenmeMex.UserControls;

namespace ZenmeMex.Views
{
    /// <summary>
    /// Interaction logic for RzViewMousemapSettings.xaml: the cursor map's colour and opacity and its background.
    /// </summary>
    public partial class RzViewMousemapSettings : RzTabViewSettingsBase<RzViewMousemap>
    {
        #region constructor
        public RzViewMousemapSettings()
        {
            InitializeComponent();

            // The colour value is kept between 0 and 1; it is stored as MapColorValue on save.
            rzSliderColor.Minimum = 0;
            rzSliderColor.Maximum = 1;

            SetProperties(btnChangeBackground, btnCrop, btnResetBackground, Cropper, imgBackground);
        }
        #endregion constructor

        #region interface functions

        /// <summary>
        /// The labels are localised before the panel becomes visible. Otherwise this follows the
        /// heatmap panel: clear the dirty flags, copy the view state into the preview, load the
        /// cropper, then apply the rectangle.
        /// </summary>
        public override void Show()
        {
            if (_Host == null || _View == null)
                return;

            _IsDirtyBg = false;
            _IsDirtyReset = false;

            UpdateLanguage();
            this.Visibility = Visibility.Visible;

            imgMap.Source = _View.imgMap.Source;
            imgHover.Source = _View.imgHover.Source;
            sliderOpacity.Value = _View.gridMaps.Opacity;
            rzSliderColor.Value = _View.MapColorValue;
            SetMapColor(rzSliderColor.Value);

            if (_View.imgBackground.Source == null)
                imgBackground.Source = _View.imgDefault.Source;
            else
                imgBackground.Source = _View.imgBackground.Source;

            SetCropperImageBackground();

            this.Cropper.SetClippingRect(this._View.clipping_rect);

            _Host.SetBusy(true);

            this.gridContents.Margin = new Thickness((_Host.IsGameListExpanded ? RzUiHelper.SettingsViewExpandedWidth : RzUiHelper.SettingsViewCollapsedWidth), 0, 0, 0);
            RzViewHelper.AnimateActivateView(this);
        }

        public override void UpdateLanguage()
        {
            textBlock3.Text = LocalizationManager.ResourceManager.GetString("MOUSE_MOVEMENT");
            textBlock1.Text = LocalizationManager.ResourceManager.GetString("COLOR_");
            textBlock2.Text = LocalizationManager.ResourceManager.GetString("TRANSPARENCY_");
            btnSave.Content = LocalizationManager.ResourceManager.GetString("SAVE");
            btnCancel.Content = LocalizationManager.ResourceManager.GetString("CANCEL");
        }

        #endregion interface functions

        #region helper functions

        /// <summary>
        /// The map and hover images always get the same colour. On save, the one slider value is
        /// stored as both MapColorValue and HoverColorValue.
        /// </summary>
        private void SetMapColor(double value)
        {
            RzViewHelper.SetColorizerEffect(imgMap, value);
            RzViewHelper.SetColorizerEffect(imgHover, value);
        }

        #endregion helper functions

        #region event handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (CropWindowActivated)
            {
                CropWindowActivated = false;
                this.Cropper.SetClippingRect(this._View.clipping_rect);
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// In crop mode, Save only crops the preview background and keeps the panel open. Otherwise
        /// it writes the files first, then copies the state to the view and refreshes it.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_View == null)
                return;

            if (CropWindowActivated)
            {
                SaveCropping();
            }
            else
            {
                SaveDirtyProperties();

                _View.gridMaps.Opacity = gridMaps.Opacity;
                _View.imgBackground.Source = imgBackground.Source;
                _View.MapColorValue = rzSliderColor.Value;
                _View.HoverColorValue = rzSliderColor.Value;

                Cropper.GetClippingRectangle(ref _View.clipping_rect);

                _View.UpdateScreenShot();
                _View.UpdateGameSettings();

                Hide();
            }
        }

        private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            gridMaps.Opacity = sliderOpacity.Value;
        }

        private void rzSliderColor_OnValueChanged(object sender, EventArgs e)
        {
            SetMapColor(rzSliderColor.Value);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        #endregion event handlers

        #region overridden functions

        /// <summary>
        /// While cropping, the maps are made invisible and the settings are hidden. Opacity comes
        /// back from the slider afterwards.
        /// </summary>
        protected override void SetCropWindow(bool status)
        {
            base.SetCropWindow(status);

            if (status)
            {
                this.gridMaps.Opacity = 0;
                this.gridSettings.Visibility = Visibility.Hidden;
            }
            else
            {
                gridMaps.Opacity = this.sliderOpacity.Value;
                this.gridSettings.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The first time, the current background is saved as the original copy. Later, that copy
        /// is loaded so crops start from the full image. A null load leaves the cropper's image
        /// unchanged.
        /// </summary>
        protected override void SetCropperImageBackground()
        {
            string ImageFile = RzUiHelper.GetOriginalFileName(_View.BackgroundImagePath);
            if (!File.Exists(ImageFile))
            {
                RzUiHelper.SaveAsImage(imgBackground, ImageFile);
                Cropper.imageFull.Source = RzViewHelper.ConvertBitmapTo96DPI(imgBackground.Source as BitmapImage);
            }
            else
            {
                BitmapImage bmp = RzUiHelper.LoadImage(ImageFile);
                if (bmp != null)
                {
                    Cropper.imageFull.Source = bmp;
                }
            }
        }

        #endregion overridden functions
    }
}
