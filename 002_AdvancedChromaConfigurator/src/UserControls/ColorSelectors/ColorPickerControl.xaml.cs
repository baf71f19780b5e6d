/*
 * Lets the user pick a color by pressing or dragging over the control. It does this by rendering
 * the control's own look into a bitmap once, then copying the pixel under the pointer into a
 * four-byte buffer that ColorValue reads. The Loaded handler clears and builds that snapshot, and
 * GetPixelColor builds it lazily if it is still missing. OnColorValueChanged listeners are told
 * after each successful read.
 */
using System.Windows.Input;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace AdvancedChromaConfigurator.UserControls
{
    public partial class ColorPickerControl : UserControl
    {
        #region Private Properties

        RenderTargetBitmap _BitmapPallete = null;
        /// <summary>
        /// Holds one 32-bit pixel. It starts as zeros, so ColorValue is black until a pixel has
        /// been picked.
        /// </summary>
        byte[] _ActivePixel = new byte[4];

        #endregion
        #region Public Properties

        [System.ComponentModel.Browsable(true)]
        public System.Windows.Media.Color ColorValue
        {
            get
            {
                // Byte 0 is treated as blue and byte 2 as red, the BGRA byte order. Byte 3, the
                // alpha, is dropped.
                return System.Windows.Media.Color.FromRgb
                (
                    _ActivePixel[2], 
                    _ActivePixel[1], 
                    _ActivePixel[0]
                );
            }
        }

        #endregion
        #region Constructor

        public ColorPickerControl()
        {
            InitializeComponent();
        }

        #endregion
        #region Private Methods

        private void GetPixelColor(int x, int y)
        {
            //
            //  Get pixel color from the _BitmapPallete
            //

            try
            {
                //
                //  Fix for dismissing the short-dark-red colors
                //  caused by the antialiasing filter
                //

                if (GeneratePalleteBitmap() == true)
                {
                    // Sampling never goes above row 10, so a press at y=3 reads row 10 instead.
                    y = y < 10 ? 10 : y;

                    // A point outside the bitmap makes this throw. The empty catch swallows it, so
                    // the previous color stays and no event is raised.
                    CroppedBitmap _CroppedBitmap = new CroppedBitmap(
                        _BitmapPallete, 
                        new Int32Rect(x, y, 1, 1));
                    // The stride is 4 bytes, one pixel wide.
                    _CroppedBitmap.CopyPixels(_ActivePixel, 4, 0);

                    if (OnColorValueChanged != null)
                    {
                        OnColorValueChanged(this, new EventArgs());
                    } 
                }
            }
            catch (Exception)
            { 
            }
        }

        #endregion
        #region Event Handling

        private void imgPallete_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The position is taken relative to this control, the same surface the bitmap was
                // rendered from at 96 DPI, so it maps to bitmap pixels.
                var point = e.GetPosition(this);
                GetPixelColor((int)point.X, (int)point.Y);
            }
        }

        private void imgPallete_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);
            GetPixelColor((int)point.X, (int)point.Y);
        }

        public event EventHandler OnColorValueChanged;

        #endregion

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Dropping the old snapshot forces a re-render at the size the control has when
            // loaded.
            _BitmapPallete = null;

            GeneratePalleteBitmap();
        }

        /// <summary>
        /// Returns true when a snapshot exists, building it first if needed.
        /// </summary>
        private bool GeneratePalleteBitmap()
        {
            if (_BitmapPallete == null)
            {
                //
                //  Generate a new render target bitmap with the current size.
                //

                try
                {
                    _BitmapPallete = new RenderTargetBitmap(
                        (int)this.ActualWidth,
                        (int)this.ActualHeight,
                        96,
                        96,
                        System.Windows.Media.PixelFormats.Default);

                    _BitmapPallete.Render(this);

                    _BitmapPallete.Freeze();
                }
                catch (Exception)
                {
                    // Any failure leaves the field null, so the next pick tries to render again.
                    _BitmapPallete = null;
                    return false;
                }
            }

            return true;
        }
    }
}
