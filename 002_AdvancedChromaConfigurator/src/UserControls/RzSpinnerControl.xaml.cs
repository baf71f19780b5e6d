/*
 * Numeric up/down input with a label, limited to the range Minimum to Maximum (0 to 100 unless
 * set). The value changes through the up and down buttons, through text committed with Return,
 * Escape or losing focus, or through the Value property; only the first two raise OnValueChanged.
 * IsNullPropertyValue shows an empty box, and IsShowingDecimal chooses between whole-number
 * display and display with up to two decimals.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for RzSpinnerControl.xaml
    /// </summary>
    public partial class RzSpinnerControl : UserControl, INullablePropertyControl
    {
        protected double _StepValue = 1;
        protected double _Value;

        protected double _Maximum = 100;
        protected double _Minimum = 0;
        /// <summary>
        /// Filled once in the static constructor from the culture that is current when the type is
        /// first initialized; later culture changes are not picked up.
        /// </summary>
        private static string _DecimalSeparator = "";

        public RzSpinnerControl()
        {
            InitializeComponent();
            this.Background = Brushes.Transparent;
        }

        static RzSpinnerControl()
        {
            NumberFormatInfo decimalNumberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
            _DecimalSeparator = decimalNumberFormatInfo.NumberDecimalSeparator;
        }

        private bool _IsShowingDecimal;
        [System.ComponentModel.Browsable(true)]
        public bool IsShowingDecimal
        {
            get
            {
                return _IsShowingDecimal;
            }
            set
            {
                _IsShowingDecimal = value;
                UpdateDisplayValue();
            }
        }

        [System.ComponentModel.Browsable(true)]
        public string Text
        {
            get
            {
                return txtLabel.Text;
            }
            set
            {
                txtLabel.Text = value;
                // The label is collapsed when its text is null or empty, so it takes no room.
                txtLabel.Visibility = string.IsNullOrEmpty(txtLabel.Text) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public double StepValue
        {
            get
            {
                return _StepValue;
            }
            set
            {
                // Not checked against the range; the up and down buttons add and subtract it as
                // given.
                _StepValue = value;
            }
        }

        public int MaxLength
        {
            get
            {
                return txtValue.MaxLength;
            }
            set
            {
                txtValue.MaxLength = value;
            }
        }

        public event EventHandler OnValueChanged;

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            var newValue = _Value + _StepValue;

            // A step past the limit is dropped rather than clamped. With value 99.5, step 1 and
            // maximum 100, 100.5 is rejected and the value stays 99.5.
            if (newValue <= _Maximum)
            {
                Value = newValue;
                if (OnValueChanged != null)
                    OnValueChanged(this, new EventArgs());
            }
            // A click always leaves the null state and redraws the number, even when no step was
            // applied.
            _IsNullPropertyValue = false;
            UpdateDisplayValue();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            var newValue = _Value - _StepValue;

            if (newValue >= Minimum)
            {
                Value = newValue;
                if (OnValueChanged != null)
                    OnValueChanged(this, new EventArgs());
            }
            _IsNullPropertyValue = false;
            UpdateDisplayValue();
        }

        [System.ComponentModel.Browsable(true)]
        public double Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // Assigning Value clears the null state, clamps the value into range and updates
                // the buttons, but raises no OnValueChanged. For example, 150 with maximum 100
                // stores 100 and disables btnUp.
                _IsNullPropertyValue = false;
                _Value = value;

                if (_Value < _Minimum)
                {
                    _Value = _Minimum;
                }
                else if (_Value > _Maximum)
                {
                    _Value = _Maximum;
                }

                btnDown.IsEnabled = _Value > _Minimum;
                btnUp.IsEnabled = _Value < _Maximum;

                UpdateDisplayValue();
            }
        }
        [System.ComponentModel.Browsable(true)]
        public double Minimum
        {
            get
            {
                return _Minimum;
            }
            set
            {
                // Changing the range neither re-clamps the current value nor refreshes the button
                // states, so set the range before Value. It only pulls DefaultValue into range:
                // with DefaultValue 0, setting Minimum to 10 makes DefaultValue 10.
                _Minimum = value;

                if (DefaultValue < _Minimum)
                {
                    DefaultValue = _Minimum;
                }
            }
        }

        [System.ComponentModel.Browsable(true)]
        public double Maximum
        {
            get
            {
                return _Maximum;
            }
            set
            {
                _Maximum = value;

                if (DefaultValue > _Maximum)
                {
                    DefaultValue = _Maximum;
                }
            }
        }

        [System.ComponentModel.Browsable(true)]
        public double DefaultValue { get; set; }

        private void UpdateDisplayValue()
        {
            if (_IsShowingDecimal == true)
            {
                // Shows one or two decimals, so 3 displays as 3.0 and 3.456 as 3.46. The other
                // branch rounds to a whole number, so 2.6 shows as 3.
                txtValue.Text = String.Format("{0:0.0#}", _Value);
            }
            else
            {
                txtValue.Text = string.Format("{0:0}", _Value);
            }
        }

        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Iterate through the TextCompositionEventArgs e's Text, detecting if 
            // only numbers or a decimal have been typed...otherwise we don't allow it
            foreach (char c in e.Text)
            {
                // The decimal separator is accepted only in decimal mode. Every other character
                // must pass char.IsNumber, so a minus sign is rejected and negative numbers cannot
                // be typed.
                if (_IsShowingDecimal == true && string.Compare(c.ToString(), _DecimalSeparator, true) == 0)
                {
                    continue;
                }
                else
                {
                    if (!char.IsNumber(c))
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        private void txtValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateDisplayValueBasedOnTextInput();
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Return commits the text, then moves focus on to the next element.
                case Key.Return:
                    UpdateDisplayValueBasedOnTextInput();
                    e.Handled = true;
                    txtValue.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    break;
                // Escape commits the typed text rather than reverting it, then moves focus in the
                // RzUiHelper direction.
                case Key.Escape:
                    UpdateDisplayValueBasedOnTextInput();
                    e.Handled = true;
                    txtValue.MoveFocus(RzUiHelper.FocusDirection);
                    break;
                case Key.Space:
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        private void UpdateDisplayValueBasedOnTextInput()
        {
            double newValue;

            // Parsing uses the current culture. If it fails, neither _Value nor the text is
            // changed.
            if (double.TryParse(txtValue.Text, out newValue))
            {
                if (newValue < _Minimum)
                    newValue = _Minimum;

                if (newValue > _Maximum)
                    newValue = _Maximum;

                // The event is raised only when the clamped value differs from the current one.
                if (_Value != newValue)
                {
                    _Value = newValue;
                    if (OnValueChanged != null)
                        OnValueChanged(this, new EventArgs());
                }

                // The text is rewritten with ToString, not with the display format. Typing 150
                // with maximum 100 shows 100, and typing 3.456 keeps all three decimals.
                txtValue.Text = newValue.ToString();
            }

            btnDown.IsEnabled = _Value > _Minimum;
            btnUp.IsEnabled = _Value < _Maximum;
        }

        private bool _IsNullPropertyValue;
        public bool IsNullPropertyValue
        {
            get
            {
                return _IsNullPropertyValue;
            }
            set
            {
                _IsNullPropertyValue = value;
                if (_IsNullPropertyValue == true)
                {
                    // Entering the null state silently resets the value to DefaultValue and blanks
                    // the box. It raises no OnValueChanged and does not update the button states.
                    _Value = DefaultValue;
                    txtValue.Text = "";
                }
                else
                    UpdateDisplayValue();
            }
        }
    }
}
