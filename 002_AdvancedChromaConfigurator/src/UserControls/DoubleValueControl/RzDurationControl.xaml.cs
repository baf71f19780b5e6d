/*
 * Presents an RzDuration as a three-position slider plus three clickable labels, keeping the field
 * _Value and the slider position in step. Slider positions 1, 2 and 3 stand for Short, Medium and
 * Long. The Value setter and IsNullPropertyValue push a position into the slider, while the slider
 * handler reads the position back into _Value and raises OnValueChanged. Label clicks only move
 * the slider, so they reach the field through that same handler.
 */
namespace AdvancedChromaConfigurator.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for RzDurationControl.xaml
    /// </summary>
    public partial class RzDurationControl : UserControl, INullablePropertyControl
    {
        /// <summary>
        /// Slider positions for each duration; the handler and the Value setter must use the same
        /// numbers, or a round trip through the slider changes the value.
        /// </summary>
        private struct DurationTicks
        {
            public const double Short = 1.0;
            public const double Medium = 2.0;
            public const double Long = 3.0;
        }

        #region Fields
        
        private RzDuration _Value = RzDuration.Medium;
        private RzDuration _DefaultValue = RzDuration.Medium;
        // Defines the public indicator that this value has null state
        private bool _IsNullPropertyValue = false;

        public event EventHandler OnValueChanged;

        #endregion

        #region CTOR

        public RzDurationControl()
        {
            InitializeComponent();

            this.Background = Brushes.Transparent;
        }

        #endregion

        #region Methods

        private void DurationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Exact comparison: any position other than 1 or 3, including a fractional one, falls
            // into Medium.
            if (DurationSlider.Value == DurationTicks.Short)
                _Value = RzDuration.Short;
            else if (DurationSlider.Value == DurationTicks.Long)
                _Value = RzDuration.Long;
            else
                _Value = RzDuration.Medium;

            if (OnValueChanged != null)
                OnValueChanged(this, new EventArgs());
        }

        #endregion

        #region Properties

        public RzDuration Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // Writing the slider below can run DurationSlider_ValueChanged, which re-derives
                // _Value from the position and raises OnValueChanged; WPF raises ValueChanged only
                // when the position actually changes, so setting the current value raises nothing.
                _Value = value;

                if (_Value == RzDuration.Short)
                {
                    DurationSlider.Value = DurationTicks.Short;
                }
                else if (_Value == RzDuration.Long)
                {
                    DurationSlider.Value = DurationTicks.Long;
                }
                else
                {
                    DurationSlider.Value = DurationTicks.Medium;
                }
                
                // An explicit value clears the null state.
                _IsNullPropertyValue = false;
            }
        }

        public RzDuration DefaultValue
        {
            get { return _DefaultValue; }
            // Only stored; nothing in this class applies it to the slider.
            set { _DefaultValue = value; }
        }


        public bool IsNullPropertyValue
        {
            get
            {
                return _IsNullPropertyValue;
            }
            set
            {
                _IsNullPropertyValue = value;

                if (_IsNullPropertyValue)
                {
                    DurationSlider.Value = DurationTicks.Medium;
                }
            }
        }

        #endregion

        private void OnDurationLabelMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 1)
            {
                if (sender == lblShort)
                    DurationSlider.Value = DurationTicks.Short;
                else if (sender == lblMedium)
                    DurationSlider.Value = DurationTicks.Medium;
                else if (sender == lblLong)
                    DurationSlider.Value = DurationTicks.Long;
            }
        }
    }
}
