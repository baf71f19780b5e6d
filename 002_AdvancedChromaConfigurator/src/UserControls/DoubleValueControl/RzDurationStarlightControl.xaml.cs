/*
 * Chooses a starlight duration step with a slider whose position is the enum's integer value. A
 * tooltip shows the duration in seconds and is shifted sideways to sit over the current step.
 * _SkipEvent marks slider changes made from code, so only user moves on the slider raise
 * OnValueChanged. Three labels jump to short, medium and long steps and raise the event
 * themselves.
 */
using Ixtelin.ChromaCoreManager.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for RzDurationStarlightControl.xaml
    /// </summary>
    public partial class RzDurationStarlightControl : UserControl, INullablePropertyControl
    {
        #region Private Properties

        /// <summary>
        /// TICK_7 is also the medium label's step and where the slider goes in the null state.
        /// </summary>
        private RzDurationStarlightTicks _Value = RzDurationStarlightTicks.TICK_7;
        private bool _SkipEvent;

        #endregion
        #region Public Properties

        public RzDurationStarlightTicks Value
        {
            get { return _Value; }
            set
            {
                _Value = value;

                // While this flag is set, sliderMain_ValueChanged returns at once, so setting the
                // slider here raises no event.
                _SkipEvent = true;
                this.sliderMain.Value = Convert.ToDouble(value);

                Int32 _DurationTickValue = RzChromaDefaults.GetDurationTime(_Value);
                // The duration is scaled by 0.001 and rounded to one decimal, so 1234 shows as
                // "1.2 s".
                this.sliderTooltip.Text = String.Format("{0:0.0}", Math.Round(_DurationTickValue *0.001, 1)) + " s";

                RefreshSliderTooltipPosition();

                _SkipEvent = false;
                _IsNullPropertyValue = false;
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
                    //
                    //  When we are in null property value set everything to default
                    //

                    _SkipEvent = true;
                    // Only the slider moves back to TICK_7. _Value and the tooltip text keep their
                    // previous contents.
                    this.sliderMain.Value = (Convert.ToDouble(RzDurationStarlightTicks.TICK_7));
                    _SkipEvent = false;

                }
            }
        }
        private bool _IsNullPropertyValue;

        #endregion

        #region Public methods and events

        public RzDurationStarlightControl()
        {
            // Any slider change raised while the XAML initializes is ignored.
            _SkipEvent = true;
            InitializeComponent();

            this.Background = Brushes.Transparent;

            _SkipEvent = false;
        }

        public event EventHandler OnValueChanged;

        #endregion

        #region Private methods and events

        private void sliderMain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //
            //  Skip the event if necessary
            //

            if (this._SkipEvent == true)
            {
                return;
            }

            // The slider value is truncated to an integer before the cast, so 6.9 becomes step 6.
            this._Value = (RzDurationStarlightTicks)(Int32)sliderMain.Value;

            Int32 _DurationTickValue = RzChromaDefaults.GetDurationTime(_Value);
            // When the duration is zero, _Value is still updated but the tooltip and event are
            // skipped.
            if (_DurationTickValue != 0)
            {
                //
                //  Set the tooltip correspondingly
                //

                this.sliderTooltip.Text = String.Format("{0:0.0}", Math.Round(_DurationTickValue * 0.001, 1)) + " s";

                RefreshSliderTooltipPosition();

                //
                //  Emit the value changed event if it has some listeners
                //

                if (this.OnValueChanged != null)
                {
                    this.OnValueChanged(this, new EventArgs());
                }
            }
        }

        private void OnDurationLabelMouseDown(object sender, MouseButtonEventArgs e)
        {
            bool _EmitEventNeeded = false;

            // A click count of 1 or more covers every press, single or double.
            if (e.ClickCount >= 1)
            {
                if (sender == labelShort)
                {
                    // Going through the Value setter suppresses the slider's event, so the event
                    // is raised once below instead.
                    this.Value = RzDurationStarlightTicks.TICK_1;
                    _EmitEventNeeded = true;
                }
                else if (sender == labelMedium)
                {
                    this.Value = RzDurationStarlightTicks.TICK_7;
                    _EmitEventNeeded = true;
                }
                else if (sender == labelLong)
                {
                    this.Value = RzDurationStarlightTicks.TICK_13;
                    _EmitEventNeeded = true;
                }
            }

            // A press from any other sender changes nothing and emits nothing.
            if (_EmitEventNeeded == true && this.OnValueChanged != null)
            {
                this.OnValueChanged(this, new EventArgs());
            }
        }

        private void RefreshSliderTooltipPosition()
        {
            double _Shift = 0;
            // Left offsets in pixels for each step, roughly 14 apart. A value not listed leaves 0,
            // pinning the tooltip to the left edge.
            switch (this._Value)
            {
                case RzDurationStarlightTicks.TICK_1: { _Shift = 35; break; }
                case RzDurationStarlightTicks.TICK_2: { _Shift = 49; break; }
                case RzDurationStarlightTicks.TICK_3: { _Shift = 63; break; }
                case RzDurationStarlightTicks.TICK_4: { _Shift = 78; break; }
                case RzDurationStarlightTicks.TICK_5: { _Shift = 92; break; }
                case RzDurationStarlightTicks.TICK_6: { _Shift = 106; break; }
                case RzDurationStarlightTicks.TICK_7: { _Shift = 120; break; }
                case RzDurationStarlightTicks.TICK_8: { _Shift = 134; break; }
                case RzDurationStarlightTicks.TICK_9: { _Shift = 148; break; }
                case RzDurationStarlightTicks.TICK_10: { _Shift = 164; break; }
                case RzDurationStarlightTicks.TICK_11: { _Shift = 177; break; }
                case RzDurationStarlightTicks.TICK_12: { _Shift = 192; break; }
                case RzDurationStarlightTicks.TICK_13: { _Shift = 206; break; }
            }

            // The tooltip keeps a 5-pixel bottom margin whatever the step.
            sliderTooltip.Margin = new Thickness(_Shift, 0, 0, 5);
        }
        #endregion
    }
}
