/*
 * Holds an angle that is kept in step between a knob and a spinner. A change in either one is
 * copied to the other, stored, and announced through OnValueChanged. Setting Value from code
 * pushes it to both without raising that event here. Through the null-property contract the
 * control can be flagged as having no value. In that state the stored angle falls back to
 * DefaultValue and the spinner is told it is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace AdvancedChromaConfigurator.UserControls
{
    public partial class RzAngleControl : UserControl, INullablePropertyControl
    {
        #region Public properties

        [System.ComponentModel.Browsable(true)]
        public double Value
        {
            get { return _Value; }
            // The value is not clamped to the minimum/maximum range, and setting it clears the
            // null flag.
            set { _Value = value;
                  _IsNullPropertyValue = false;          
                  UpdateDisplayValue();
            }
        }
        protected double _Value = 0;

        [System.ComponentModel.Browsable(true)]
        public double DefaultValue
        {
            get
            {
                return _DefaultValue;
            }
            set
            {
                // A default outside 0..359 is replaced by the minimum, so setting 400 stores 0.
                _DefaultValue = value;
                if (_DefaultValue < _Minimum
                    || _DefaultValue > _Maximum)
                {
                    _DefaultValue = _Minimum;
                }
            }
        }

        /// <summary>
        /// These bounds are checked only by the DefaultValue setter.
        /// </summary>
        protected double _Minimum = 0;
        protected double _Maximum = 359;
        protected double _DefaultValue = 90;

        #endregion

        #region Constructor

        public RzAngleControl()
        {
            InitializeComponent();

            this.Background = Brushes.Transparent;
        }

        #endregion

        #region Private methods and events

        private void UpdateDisplayValue()
        {
            //
            //  Push the internal value to the knob and the spinner
            //

            this.knobMain.Value = this._Value;
            this.spinnerMain.Value = this._Value;
        }

        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //
            //  Allow only numeric input
            //

            string _Text = e.Text;
            char _Test = ' ';
            for (int i = 0; i < _Text.Length; i++)
            {
                // Every character of the composed text must be numeric. One '-' or '.' cancels the
                // whole input.
                _Test = _Text[i];
                if (Char.IsNumber(_Test) == false)
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void txtValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateDisplayValueBasedOnTextInput();
        }

        public event EventHandler OnValueChanged;

        /// <summary>
        /// This only clears the null flag. The typed text is never parsed into _Value.
        /// </summary>
        private void UpdateDisplayValueBasedOnTextInput()
        {
            _IsNullPropertyValue = false;
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        // Return takes the value from the knob, not from the text box.
                        this._Value = this.knobMain.Value;
                        UpdateDisplayValueBasedOnTextInput();

                        break;
                    }
                case Key.Space:
                    {
                        // Marking Space as handled stops the key from going any further.
                        e.Handled = true;
                        break;
                    }
            }
        }

        private void AngleKnobControl_OnValueChanged_1(object sender, EventArgs e)
        {
            // The spinner is synced to the knob before the value is stored and the event is
            // raised.
            spinnerMain.Value = knobMain.Value;

            this._Value = knobMain.Value;
            _IsNullPropertyValue = false;

            if (this.OnValueChanged != null)
            {
                this.OnValueChanged(this, new EventArgs());
            }
        }

        private void spinnerMain_OnValueChanged(object sender, EventArgs e)
        {
            // The same flow as the knob handler, in the other direction.
            knobMain.Value = spinnerMain.Value;

            this._Value = knobMain.Value;
            _IsNullPropertyValue = false;

            if (this.OnValueChanged != null)
            {
                this.OnValueChanged(this, new EventArgs());
            }
        }
        #endregion

        public bool IsNullPropertyValue
        {
            get
            {
                return _IsNullPropertyValue;
            }
            set
            {
                _IsNullPropertyValue = value;
                // The flag is forwarded so the spinner can show its own null state.
                spinnerMain.IsNullPropertyValue = value;
                if (_IsNullPropertyValue)
                {
                    // In the null state the value reverts to the default, but the knob and spinner
                    // are not refreshed.
                    _Value = this.DefaultValue;
                }
                else
                {
                    UpdateDisplayValue();
                }
            }
        }
        private bool _IsNullPropertyValue;
    }
}
