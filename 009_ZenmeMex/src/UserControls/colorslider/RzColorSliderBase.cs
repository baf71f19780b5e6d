/*
 * Base for color sliders. A derived control passes in its Slider and its low and high label boxes
 * through SetControls. After that, the base forwards slider changes as OnValueChanged, exposes the
 * slider's range settings, shows or hides both labels together, and maps the slider value to a
 * gradient color. Every property reads the stored controls, so SetControls has to run, as in the
 * derived constructor, before any of them is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace ZenmeMex.UserControls
{
    public class RzColorSliderBase : UserControl
    {
        protected Slider _SliderControl;
        protected Viewbox _LabelLow;
        protected Viewbox _LabelHigh;

        protected void SetControls(Slider slider, Viewbox low, Viewbox high)
        {
            _SliderControl = slider;
            _LabelLow = low;
            _LabelHigh = high;

            if (_SliderControl != null)
            {
                _SliderControl.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderFrequency_ValueChanged);
            }
        }

        /// <summary>
        /// Re-raises the slider's change with this control as sender and empty arguments, so
        /// listeners read the new number from Value or ColorValue.
        /// </summary>
        void sliderFrequency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (OnValueChanged != null)
            {
                OnValueChanged(this, new EventArgs());
            }
        }

        public event EventHandler OnValueChanged;

        public double Value
        {
            get { return _SliderControl.Value; }
            set { _SliderControl.Value = value; }
        }

        public double Minimum
        {
            get { return _SliderControl.Minimum; }
            set { _SliderControl.Minimum = value; }
        }

        public double Maximum
        {
            get { return _SliderControl.Maximum; }
            set { _SliderControl.Maximum = value; }
        }

        public double SmallChange
        {
            get { return _SliderControl.SmallChange; }
            set { _SliderControl.SmallChange = value; }
        }
        public double LargeChange
        {
            get { return _SliderControl.LargeChange; }
            set { _SliderControl.LargeChange = value; }
        }

        [Browsable(true)]
        public bool ShowLabels
        {
            // Reports only the low label's state, relying on the setter always changing both
            // labels together.
            get { return (_LabelLow.Visibility == Visibility.Visible); }
            set
            {
                // Hidden, unlike Collapsed, keeps the labels' layout space, so the slider does not
                // move when they are toggled.
                Visibility labelVisibility = value ? Visibility.Visible : Visibility.Hidden;
                _LabelLow.Visibility = labelVisibility;
                _LabelHigh.Visibility = labelVisibility;
            }
        }

        /// <summary>
        /// Return the color value based on the slider's value, not the visual color of the control.
        /// </summary>
        public Color ColorValue
        {
            get
            {
                // The slider value is used directly as the gradient offset, with no scaling by
                // Minimum or Maximum.
                return RzUiHelper.GetGradientColorAtOffset(_SliderControl.Value);
            }
        }
    }
}
