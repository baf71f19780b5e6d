/*
 * Edits a color through a hex text box and three spinners for red, green and blue, and keeps both
 * views in step with ColorValue. Spinner changes rebuild the color channel by channel. A committed
 * hex entry (Return, Escape or losing focus) is parsed as an opaque color. Each of these two paths
 * raises OnColorValueChanged. Setting ColorValue from code refreshes both views without raising
 * the event, and IsNullPropertyValue blanks every input.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for RzRgbIndicator.xaml
    /// </summary>
    public partial class RzRgbIndicator : UserControl, INullablePropertyControl
    {
        private static TraversalRequest _FocusDirection = new TraversalRequest(FocusNavigationDirection.Next);

        public event EventHandler OnColorValueChanged;
        private Color _ColorValue = Colors.Transparent;

        public RzRgbIndicator()
        {
            InitializeComponent();
            this.Background = Brushes.Transparent;
        }

        [System.ComponentModel.Browsable(true)]
        public Color ColorValue
        {
            get
            {
                return _ColorValue;
            }
            set
            {
                // Setting spinner values from code does not raise their OnValueChanged, so this
                // neither loops back into SetColorFromRgb nor raises this control's event.
                _ColorValue = value;
                UpdateTextDisplay(_ColorValue);
            }
        }

        private void UpdateTextDisplay(Color color)
        {
            spinnerR.Value = color.R;
            spinnerG.Value = color.G;
            spinnerB.Value = color.B;
            txtHex.Text = string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        #region RGB Spinner Control Methods
        private void spinnerRGB_OnValueChanged(object sender, EventArgs e)
        {
            SetColorFromRgb();
        }


        /// <summary>
        /// Set the color from updating spinners
        /// </summary>

        private void SetColorFromRgb()
        {
            try
            {
                // Convert.ToByte rounds the spinner's double to the nearest integer and throws for
                // values outside 0 to 255; the empty catch then leaves the color as it was.
                byte r = Convert.ToByte(spinnerR.Value);
                byte g = Convert.ToByte(spinnerG.Value);
                byte b = Convert.ToByte(spinnerB.Value);
                // Only R, G and B are replaced. Alpha keeps its current value, which is 0 while
                // the color is still the initial Transparent.
                _ColorValue.R = r;
                _ColorValue.G = g;
                _ColorValue.B = b;
                txtHex.Text = string.Format("{0:X2}{1:X2}{2:X2}", _ColorValue.R, _ColorValue.G, _ColorValue.B);

                if (OnColorValueChanged != null)
                    OnColorValueChanged(this, new EventArgs());
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Hex Text Methods
        private static bool OnlyHexInString(string test)
        {            
            // Matches one or more hex digits and nothing else, so a single character such as "A"
            // passes and "g" fails.
            return Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }

        private void txtHex_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Iterate through the TextCompositionEventArgs e's Text, which detects if a hex 'string' was typed...
            // otherwise we don't take it...
            foreach (char c in e.Text)
            {
                if (!OnlyHexInString(c.ToString()))
                {
                    // One rejected character cancels the whole composition, so typing never puts a
                    // non-hex character into the box.
                    e.Handled = true;
                    return;
                }
            }
        }

        private void txtHex_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ProcessHexInput(sender);
        }

        private void txtHex_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    ProcessHexInput(sender);
                    e.Handled = true;
                    break;
                // Escape commits the typed value rather than reverting it, then moves focus away;
                // the key is not marked handled.
                case Key.Escape:
                    ProcessHexInput(sender);
                    txtHex.MoveFocus(RzUiHelper.FocusDirection);
                    break;
                // Space is marked handled so it never reaches the text box.
                case Key.Space:
                    e.Handled = true;
                    break;

            }
        }

        private void ProcessHexInput(object sender)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
            {
             
                // The sender only serves as a guard; the value is always read from txtHex.
                SetColorFromHex();
            }
        }

        private void SetColorFromHex()
        {
            try
            {
                // Short input is padded with leading zeros, so "F0" becomes #FF0000F0, giving R 0,
                // G 0 and B 240, and the fixed FF prefix makes the color fully opaque. Longer text
                // is not cut, so anything ColorConverter rejects ends in the catch.
                string val = txtHex.Text.PadLeft(6,'0');
                Color newColorFromStr = (Color)ColorConverter.ConvertFromString("#FF" + val);

                spinnerR.Value = newColorFromStr.R;
                spinnerG.Value = newColorFromStr.G;
                spinnerB.Value = newColorFromStr.B;
                // The whole color is replaced here, alpha included. The spinners above were set
                // without raising their events, so the event below fires once.
                _ColorValue = newColorFromStr;

                if (OnColorValueChanged != null)
                    OnColorValueChanged(this, new EventArgs());
            }
            catch (Exception)
            {
                // On any parse failure the spinners and the hex text are restored from the last
                // accepted color.
                UpdateTextDisplay(_ColorValue);
            }
        }
        #endregion

        private void UserControl_IsEnabledChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Disabling shows the boxDisabled overlay and grays the four labels. Enabling hides
            // the overlay with Hidden rather than Collapsed, so it keeps its layout space.
            boxDisabled.Visibility = IsEnabled ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            txbR.Foreground = IsEnabled ? Brushes.White : Brushes.Gray;
            txbG.Foreground = IsEnabled ? Brushes.White : Brushes.Gray;
            txbB.Foreground = IsEnabled ? Brushes.White : Brushes.Gray;
            txbHex.Foreground = IsEnabled ? Brushes.White : Brushes.Gray;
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

                spinnerR.IsNullPropertyValue = _IsNullPropertyValue;
                spinnerG.IsNullPropertyValue = _IsNullPropertyValue;
                spinnerB.IsNullPropertyValue = _IsNullPropertyValue;

                // The null state clears the hex text and resets each spinner's own value.
                // _ColorValue itself is kept and shown again when the flag is cleared.
                if (_IsNullPropertyValue == true)
                {
                    txtHex.Text = "";
                }
                else
                {
                    UpdateTextDisplay(_ColorValue);
                }
            }
        }
    }
}
