/*
 * Combines a base color picker with a luminosity slider whose background is a
 * white-to-color-to-black gradient. A color from colorMain or from the ColorValue setter rebuilds
 * that gradient and becomes _BaseColor. Reading ColorValue samples the gradient at one minus the
 * slider value, so higher slider values give lighter colors. OnColorValueChanged fires when either
 * the picker or the slider changes, except while _SkipEvents is set during a code assignment of
 * LuminosityValue.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for ColorPickerWithLuminosityControl.xaml
    /// </summary>
    public partial class ColorPickerWithLuminosityControl : System.Windows.Controls.UserControl, INullablePropertyControl
    {
        public ColorPickerWithLuminosityControl()
        {
            InitializeComponent();
            this.Background = Brushes.Transparent;
        }

        public Color ColorValue
        {
            get
            {
                // In design mode a fixed color is returned instead of sampling the gradient.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return Colors.Lime;
                }
                // Example: slider 0.75 samples offset 0.25, halfway between white and the base
                // color; slider 0 gives black and slider 1 gives white.
                return GetGradientColorAtOffset(_ActiveBrush.GradientStops, 1 - sliderLuminosity.Value);
            }
            set
            {

                // Assigning here rebuilds the gradient but raises no OnColorValueChanged.
                _BaseColor = value;
                SetGradientBar(value);
            }
        }

        public double LuminosityValue
        {
            get
            {
                return sliderLuminosity.Value;
            }
            set
            {
                // While set, the slider's ValueChanged handler raises no OnColorValueChanged, so
                // setting luminosity from code is not reported; the flag is cleared right after.
                _SkipEvents = true;
                sliderLuminosity.Value = value;
                _SkipEvents = false;
            }
        }

        /// <summary>
        /// Gradient that the ColorValue getter samples; SetGradientBar replaces it with a new brush
        /// rather than changing it.
        /// </summary>
        private LinearGradientBrush _ActiveBrush = new LinearGradientBrush();
        /// <summary>
        /// Returned directly at the gradient midpoint, where the interpolation search would not
        /// find it.
        /// </summary>
        private Color _BaseColor = Colors.Transparent;


        public event EventHandler OnColorValueChanged;

        private void colorMain_OnColorValueChanged(object sender, EventArgs e)
        {
            // The gradient is rebuilt before the event, so handlers that read ColorValue see the
            // new base color.
            SetGradientBar(colorMain.ColorValue);
            _BaseColor = colorMain.ColorValue;
            if (!_SkipEvents && OnColorValueChanged != null)
            {
                OnColorValueChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// Stops at offsets 0, 0.5 and 1 hold white, the chosen color and black; the same brush is
        /// shown on the slider and sampled by ColorValue.
        /// </summary>
        private void SetGradientBar(Color color)
        {
            LinearGradientBrush br = new LinearGradientBrush();
            br.GradientStops.Add(new GradientStop(Colors.White, 0));
            br.GradientStops.Add(new GradientStop(color, 0.5));
            br.GradientStops.Add(new GradientStop(Colors.Black, 1));
            _ActiveBrush = br;
                sliderLuminosity.Background = br;

        }

        private void UserControl_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Handling the press here keeps clicks inside the picker from bubbling to parent
            // elements.
            e.Handled = true;
        }
        private Color GetGradientColorAtOffset(GradientStopCollection gsc, double offset)
        {
            // An offset above 1, which comes from a slider value below 0, returns Transparent.
            if (gsc == null || gsc.Count < 1 || offset > 1)
            {
                return Colors.Transparent;
            }
            // The midpoint must return early: the search below keeps only stops strictly below or
            // above the offset, so at 0.5 it would pair white with black and return gray instead
            // of the base color.
            if (offset == 0.5)
            {
                return _BaseColor;
            }

            // Starts from the outermost stops, then narrows to the nearest stop on each side of
            // the offset.
            GradientStop lower = gsc.Where(w => w.Offset == gsc.Min(m => m.Offset)).First();
            GradientStop upper = gsc.Where(w => w.Offset == gsc.Max(m => m.Offset)).First();
            foreach (GradientStop gstop in gsc)
            {
                if (gstop.Offset < offset && gstop.Offset > lower.Offset)
                {
                    lower = gstop;
                }
                if (gstop.Offset > offset && gstop.Offset < upper.Offset)
                {
                    upper = gstop;
                }
            }



            // Interpolates each channel linearly in scRGB, which is linear light, so midpoints
            // differ from averaging sRGB bytes. Example: offset 0.25 between white at 0 and the
            // base color at 0.5 weights each of them by 0.5.
            return new Color
            {
                ScA = (float)((offset - lower.Offset) * (upper.Color.ScA - lower.Color.ScA) / (upper.Offset - lower.Offset) + lower.Color.ScA),
                ScR = (float)((offset - lower.Offset) * (upper.Color.ScR - lower.Color.ScR) / (upper.Offset - lower.Offset) + lower.Color.ScR),
                ScG = (float)((offset - lower.Offset) * (upper.Color.ScG - lower.Color.ScG) / (upper.Offset - lower.Offset) + lower.Color.ScG),
                ScB = (float)((offset - lower.Offset) * (upper.Color.ScB - lower.Color.ScB) / (upper.Offset - lower.Offset) + lower.Color.ScB)
            };
        }

        private bool _SkipEvents = false;

        private void sliderLuminosity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Fires on slider changes; ColorValue then reflects the new luminosity.
            if (!_SkipEvents && OnColorValueChanged != null)
            {
                OnColorValueChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// Stored flag for INullablePropertyControl; it has no effect on color sampling or events
        /// in this control.
        /// </summary>
        public bool IsNullPropertyValue
        {
            get
            {
                return _IsNullPropertyValue;
            }
            set
            {
                _IsNullPropertyValue = value;
            }
        }
        private bool _IsNullPropertyValue = false;
    }
}
