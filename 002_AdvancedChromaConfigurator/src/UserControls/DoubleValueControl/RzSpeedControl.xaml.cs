/*
 * Edits a speed through a numeric spinner and a four-position slider that mirror each other.
 * Spinner values of exactly 20, 50 and 80 map to the slider positions Slow, Medium and Fast, and
 * any other value maps to Custom. Moving the slider to one of the first three positions writes the
 * matching preset back into the spinner, while Custom leaves the spinner alone. Both change
 * handlers raise OnValueChanged, and label clicks work only by moving the slider.
 */
namespace AdvancedChromaConfigurator.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for RzSpeedControl.xaml
    /// </summary>
    public partial class RzSpeedControl : UserControl, INullablePropertyControl
    {
        private struct SpeedTicks
        {
            public const double Slow = 1.0;
            public const double Medium = 2.0;
            public const double Fast = 3.0;
            /// <summary>
            /// Custom marks any value that is not one of the three presets; it has no spinner value
            /// of its own.
            /// </summary>
            public const double Custom = 4.0;
        }

        #region Fields

        private double _DefaultValue = 50.0;
        // Defines the public indicator that this value has null state
        private bool _IsNullPropertyValue = false;

        public event EventHandler OnValueChanged;

        #endregion

        #region CTOR

        public RzSpeedControl()
        {
            InitializeComponent();

            this.Background = Brushes.Transparent;
        }

        #endregion

        #region Methods

        private void spinnerMain_OnValueChanged(object sender, EventArgs e)
        {
            // Compares the raw spinner value, not the truncated Value, so 50.4 lands on Custom
            // even though Value reports 50.
            if (spinnerMain.Value == 20.0)
                sliderMain.Value = SpeedTicks.Slow;
            else if (spinnerMain.Value == 50.0)
                sliderMain.Value = SpeedTicks.Medium;
            else if (spinnerMain.Value == 80.0)
                sliderMain.Value = SpeedTicks.Fast;
            else
                sliderMain.Value = SpeedTicks.Custom;
            

            if (OnValueChanged != null)
                OnValueChanged(this, new EventArgs());
        }

        private void sliderMain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Returns early while spinnerMain is still null, since the preset writes below go
            // through Value into the spinner.
            if (spinnerMain == null)
                return;

            if (sliderMain.Value == 1)
            {
                Value = 20.0;
            }
            else if (sliderMain.Value == 2)
            {
                Value = 50.0;
            }
            else if (sliderMain.Value == 3)
            {
                Value = 80.0;
            }

            if (OnValueChanged != null)
                OnValueChanged(this, new EventArgs());
        }

        #endregion
        #region Properties

        public double Value
        {
            get
            {
                // Drops the fraction toward zero, so a spinner showing 42.7 reads as 42.
                return Math.Truncate(spinnerMain.Value);
            }
            set
            {
                // Sets the spinner first; moving the slider to a preset below re-enters
                // sliderMain_ValueChanged, which writes the same preset back into the spinner.
                spinnerMain.Value = value;

                _IsNullPropertyValue = false;

                if (value == 20.0)
                {
                    sliderMain.Value = SpeedTicks.Slow;
                }
                else if (value == 50.0)
                {
                    sliderMain.Value = SpeedTicks.Medium;
                }
                else if (value == 80.0)
                {
                    sliderMain.Value = SpeedTicks.Fast;
                }
                else
                {
                    sliderMain.Value = SpeedTicks.Custom;
                }
            }
        }

        public double DefaultValue
        {
            get { return _DefaultValue; }
            set 
            { 
                _DefaultValue = value; 
                // Values outside 1 to 100 fall back to 50, so 150 or 0 both become 50; the result
                // is also handed to the spinner as its default.
                if(_DefaultValue < 1.0 || _DefaultValue > 100.0)
                {
                    _DefaultValue = 50.0;
                }

                this.spinnerMain.DefaultValue = _DefaultValue; 
            }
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
                    sliderMain.Value = DefaultValue;
                }

                // Forwards the null state to the spinner whether it is set or cleared, so clearing
                // it here clears it there too.
                spinnerMain.IsNullPropertyValue = value;
            }
        }
        #endregion

        private void OnSpeedLabelMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 1)
            {
                // A click from any sender other than the three preset labels selects Custom.
                if (sender == lblSlow)
                    sliderMain.Value = SpeedTicks.Slow;
                else if (sender == lblMedium)
                    sliderMain.Value = SpeedTicks.Medium;
                else if (sender == lblFast)
                    sliderMain.Value = SpeedTicks.Fast;
                else
                    sliderMain.Value = SpeedTicks.Custom;
            }
        }
    }
}
