using System;
using System.Windows.Controls;
using System.Windows.Media;

using ZenmeMex.UserControls;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Ixtelin.DataTracking.Logs;



namespace ZenmeMex.Views
{
    /// <summary>
    /// Shared base for settings panels that edit a map view's background image and its crop.
    /// MapView is the concrete view type that SetReferenceView expects.
    /// </summary>
    public class RzTabViewSettingsBase<MapView> : UserControl, IRzSettings where MapView : RzMapTabViewBase
    {
        #region private properties

        protected IRzViewHost _Host;

        /// <summary>
        /// This stays null when the view passed to SetReferenceView is not a MapView, because that
        /// method uses an "as" cast. Derived Show methods check for this before doing anything.
        /// </summary>
        protected MapView _View = default(MapView);

        /// <summary>
        /// Set when the background image changed. On save, SaveDirtyProperties then writes both the
        /// full image and the displayed image to disk.
        /// </summary>
        protected bool _IsDirtyBg = false;

        /// <summary>
        /// Set when the user asked for the default background. On save, the view's background is
        /// reset before any image is written.
        /// </summary>
        protected bool _IsDirtyReset = false;
        
        protected bool _CropWindowActivated = false;

       
 
        #endregion private properties

        private Button _btnChangeBackground;
        private Button _btnCrop;
        private Button _btnResetBackground;
        private RzCrop _Cropper;
        private Image _imgBackground;


        /// <summary>
        /// Derived constructors must call this before any handler or crop toggle runs. Until then
        /// the button, cropper and image fields are null.
        /// </summary>
        protected void SetProperties(Button btnchangebackground,
            Button btncrop,
            Button btnresetbackground,
            RzCrop cropper,
            Image imgbackground)
        {

            _btnChangeBackground = btnchangebackground;
            _btnCrop = btncrop;
            _btnResetBackground = btnresetbackground;
            _Cropper = cropper;
            _imgBackground = imgbackground;
        }

        #region public functions
        #region settings functions

        public virtual void Show()
        {
        }

        /// <summary>
        /// Without a host nothing happens, not even the deactivate animation. With a host, it
        /// clears the busy state that Show set.
        /// </summary>
        public virtual void Hide()
        {
            if (_Host == null)
                return;
            _Host.SetBusy(false);

            RzViewHelper.AnimateDeactivateView(this);
        }

        public virtual void SetReferenceView(IRzView view, IRzViewHost host)
        {
            _View = view as MapView;
            _Host = host;
        }
        #endregion settings functions

        #region internal functions

        /// <summary>
        /// Requires a non-null _View. The reset runs first, so a reset followed by a save writes
        /// the new default image over the reset view's background, because the reset handler also
        /// marks the background dirty.
        /// </summary>
        protected virtual void SaveDirtyProperties()
        {
            if (_IsDirtyReset)
            {
                _View.ResetBackgroundImage();
            }

            if (_IsDirtyBg)
            {
                {
                   
                    // The uncropped full image is kept under the original file name so that later
                    // crops start from it and not from an already cropped image.
                    // SetCropperImageBackground reloads it.
                    string file = RzUiHelper.GetOriginalFileName(_View.BackgroundImagePath);
                    RzUiHelper.SaveAsImage(_Cropper.imageFull, file);
                    RzUiHelper.SaveAsImage(_imgBackground, _View.BackgroundImagePath);
                }
            }

            
        }

        /// <summary>
        /// Maps the cropper's rectangle from displayed units to source units. For example, a source
        /// 1920 wide shown 960 wide gives scale_x 2, so Left 100 becomes 200. The int casts
        /// truncate. Any failure is only logged, and the crop mode still closes and the background
        /// is still marked dirty.
        /// </summary>
        protected virtual void SaveCropping()
        {
            try
            {
                if (_Cropper.imageFull.Source != null)
                {
                    System.Windows.Rect rect = new Rect();
                    _Cropper.GetClippingRectangle(ref rect);

                    // The handlers give the cropper its image through ConvertBitmapTo96DPI. At 96
                    // DPI, a bitmap's Width in device-independent units equals its pixel width.
                    double scale_x = _Cropper.imageFull.Source.Width / _Cropper.imageFull.Width;
                    double scale_y = _Cropper.imageFull.Source.Height / _Cropper.imageFull.Height;

                    System.Drawing.Rectangle re = new System.Drawing.Rectangle((int)(rect.Left * scale_x),
                        (int)(rect.Top * scale_y), (int)(rect.Width * scale_x), (int)(rect.Height * scale_y));

                    _imgBackground.Source = RzViewHelper.CropTheImage(_Cropper.imageFull.Source, re);
                }

            }
            catch
            {
                ZallaRio.WriteLine("SaveCropping failed");
            }

            // This goes through the property, so SetCropWindow restores the buttons and any panels
            // a derived class hid.
            CropWindowActivated = false;

            _IsDirtyBg = true;
        }

        public virtual void UpdateLanguage()
        {
        }

        #endregion internal functions

        #region event handlers
        /// <summary>
        /// Falls back to the default image embedded in the application when the default file is
        /// missing. The cropper gets the same image, so a following crop works on the reset
        /// background.
        /// </summary>
        protected void btnResetBackground_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (File.Exists(_View.DefaultBackgroundImagePath))
            {
                RzViewHelper.LoadBackgroundImage( _imgBackground, _View.DefaultBackgroundImagePath);
            }
            else
            {
                _imgBackground.Source = new BitmapImage(new Uri("pack://application:,,,/ZenmeMex;component/Images/default_screenshot.png", UriKind.Absolute));
            }

            _IsDirtyReset = true;
            // The reset image must also be written on save, not only the view reset.
            _IsDirtyBg = true;

            _Cropper.imageFull.Source = RzViewHelper.ConvertBitmapTo96DPI(_imgBackground.Source as BitmapImage);
        }

        protected void btnChangeBackground_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string def_folder = "";

            string filename = RzViewHelper.ShowOpenDialog(def_folder, ".jpg", "Images (*.bmp, *.jpg, *.png)|*.bmp;*.jpg;*.png");

            // A cancelled dialog returns nothing, and nothing is changed.
            if (!String.IsNullOrEmpty(filename))
            {
                BitmapImage _image = new BitmapImage();
                _image.BeginInit();
                _image.UriSource = new Uri(filename);
                _image.EndInit();

                _imgBackground.Source = _image;
                _Cropper.imageFull.Source = RzViewHelper.ConvertBitmapTo96DPI(_image);
                _IsDirtyBg = true;
                // Choosing a file cancels a pending reset, so saving does not reset the view after
                // applying the chosen image.
                _IsDirtyReset = false;
            }
        }

        protected void btnCrop_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CropWindowActivated = true;
        }

        #endregion event handlers

        /// <summary>
        /// The setter calls SetCropWindow even when the value is unchanged, so overrides always
        /// bring their panels in line with the flag.
        /// </summary>
        public bool CropWindowActivated
        {
            set
            {
                _CropWindowActivated = value;
                SetCropWindow(value);
            }

            get 
            {
                return _CropWindowActivated;
            }
        }

        /// <summary>
        /// While cropping, the change and reset buttons are hidden and Crop is disabled, so the
        /// background cannot be replaced in the middle of a crop.
        /// </summary>
        protected virtual void SetCropWindow(bool status)
        {
            if (status)
            {
                _Cropper.Visibility = System.Windows.Visibility.Visible;
                _btnChangeBackground.Visibility = System.Windows.Visibility.Hidden;
                _btnResetBackground.Visibility = System.Windows.Visibility.Hidden;
                _btnCrop.IsEnabled = false;
            }
            else
            {
                _Cropper.Visibility = System.Windows.Visibility.Hidden;
                _btnChangeBackground.Visibility = System.Windows.Visibility.Visible;
                _btnResetBackground.Visibility = System.Windows.Visibility.Visible;
                _btnCrop.IsEnabled = true;
            }
        }

        /// <summary>
        /// Hook for loading the cropper's full image. It is empty here; derived panels call it from
        /// Show before applying the view's clipping rectangle.
        /// </summary>
        protected virtual void SetCropperImageBackground()
        {
            


        }
        #endregion public functions
    }
}
