/*
 * Settings view for a heatmap view. Show copies the view's heatmap image, opacity, frequency,
 * background and clipping rectangle into local preview controls. The sliders then edit only the
 * preview, and Save writes the values back to the view and asks it to refresh and update its
 * settings. While crop mode is switched on through SetCropWindow, the preview overlay and the
 * settings are hidden, and Cancel and Save act on the cropper instead.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using ZenmeMex;
using ZenmeMex.UserControls;
using Ixtelin.Wpf.Localization;


namespace ZenmeMex.Views
{
    /// <summary>
    /// Interaction logic for RzViewHeatmapSettings.xaml
    /// </summary>
    public partial class RzViewHeatmapSettings : RzTabViewSettingsBase<RzViewHeatmap>
    {
        #region constructor
        public RzViewHeatmapSettings()
        {
            InitializeComponent();

            
            // Blurs the heatmap preview grid with an 8-unit radius; the base class receives the
            // crop and background controls it works with.
            System.Windows.Media.Effects.BlurEffect be = new System.Windows.Media.Effects.BlurEffect();
            be.Radius = 8.0;
            this.gridHeatmap.Effect = be;

            SetProperties(btnChangeBackground, btnCrop, btnResetBackground, Cropper, imgBackground);
        }
        #endregion constructor

        #region helper functions

        void SetHeatmapColors(double frequency)
        {
            //When the slider value is at 90% has to be the limit of the opacity.
            //Because the slider is changed to the opposite direction it should be subtracted into the max limit
            frequency = 0.9 - frequency;
            Color middlecolor = RzUiHelper.GetFrequencyColorAtOffset(frequency);

            // The HeatGradient resource brush is cleared and refilled in place on each call rather
            // than replaced.
            LinearGradientBrush br = (LinearGradientBrush)Resources["HeatGradient"];
            br.GradientStops.Clear();
            int count = RzUiHelper.HeatmapColorOffset.Count() - 1;
            // Walks the offset table from its last entry down to index 1, adding colour stops
            // until the first offset above the cutoff ends the loop; index 0 is used only for the
            // final transparent stop. A stop that fails to convert is written to the console and
            // skipped.
            for (int i = count; i > 0; i--)
            {
                try
                {
                    if (RzUiHelper.HeatmapColorOffset[i] > frequency)
                        break;

                    br.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(RzUiHelper.HeatmapColors[i]), RzUiHelper.HeatmapColorOffset[i]));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

            }
          
            // The cutoff gets the interpolated middle colour, fading to transparent 0.3 further
            // on; with a 0.5 cutoff the fade ends at 0.8.
            br.GradientStops.Add(new GradientStop(middlecolor, frequency));
            br.GradientStops.Add(new GradientStop(Colors.Transparent, frequency + 0.3));
            br.GradientStops.Add(new GradientStop(Colors.Transparent, RzUiHelper.HeatmapColorOffset[0]));
        }
        #endregion helper functions

        #region interface functions

        public override void Show()
        {
            // Without a host or a view there is nothing to copy from, so the panel stays hidden.
            if (_Host == null || _View == null)
                return;

            _IsDirtyBg = false;
            _IsDirtyReset = false;

            this.Visibility = Visibility.Visible;

            imgHeatmap.Source = _View.imgHeatmap.Source;
            sliderOpacity.Value = _View.gridHeatmap.Opacity;
            rzSliderFrequency.Value = _View.Frequency;

            SetHeatmapColors(rzSliderFrequency.Value);

            // A view with no background image falls back to its default image.
            if (_View.imgBackground.Source == null)
                imgBackground.Source = _View.imgDefault.Source;
            else
                imgBackground.Source = _View.imgBackground.Source;



            SetCropperImageBackground();

            this.Cropper.SetClippingRect(this._View.clipping_rect);

            _Host.SetBusy(true);

            
            // The left margin matches the game list width, expanded or collapsed.
            this.gridContents.Margin = new Thickness((_Host.IsGameListExpanded?RzUiHelper.SettingsViewExpandedWidth:RzUiHelper.SettingsViewCollapsedWidth), 0,0,0);
            RzViewHelper.AnimateActivateView(this);
        }

       
        #endregion functions

        #region event handlers
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // In crop mode Cancel only leaves cropping and restores the view's stored clipping
            // rectangle; otherwise it closes the settings.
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

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_View == null)
                return;

            // In crop mode Save only calls SaveCropping and leaves the settings open.
            if (CropWindowActivated)
            {
                SaveCropping();
            }
            else
            {
                SaveDirtyProperties();

                // Opacity is read from the preview grid, which the opacity slider drives; outside
                // crop mode the grid holds the slider's value.
                _View.gridHeatmap.Opacity = gridHeatmap.Opacity;
                _View.imgBackground.Source = imgBackground.Source;
                _View.Frequency = rzSliderFrequency.Value;

                // The cropper writes its rectangle straight into the view's field by reference,
                // before RefreshMap and the screenshot and game-setting updates run.
                Cropper.GetClippingRectangle(ref _View.clipping_rect);

                _View.RefreshMap();


                _View.UpdateScreenShot();
                _View.UpdateGameSettings();

                Hide();
            }
        }

        private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            gridHeatmap.Opacity = sliderOpacity.Value;

        }


        private void rzSliderFrequency_OnValueChanged(object sender, EventArgs e)
        {
            SetHeatmapColors(rzSliderFrequency.Value);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        #endregion event handlers

        #region overridden functions

        protected override void SetCropWindow(bool status)
        {
            base.SetCropWindow(status);

            if (status)
            {
                // Hides the heatmap overlay and settings so only the cropper shows; leaving crop
                // mode restores the overlay's opacity from the slider.
                this.gridHeatmap.Opacity = 0;
                this.gridSettings.Visibility = Visibility.Hidden;
            }
            else
            {
                gridHeatmap.Opacity = this.sliderOpacity.Value;
                this.gridSettings.Visibility = Visibility.Visible;
            }
                
        }

        protected override void SetCropperImageBackground()
        {
            string ImageFile = RzUiHelper.GetOriginalFileName(_View.BackgroundImagePath);
            // If no original image file exists yet, the current background is saved under that
            // name and the cropper gets a 96 DPI copy of it; otherwise the file is loaded, and a
            // null load leaves the cropper image unchanged.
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

        #endregion  overridden functions
    }
}
