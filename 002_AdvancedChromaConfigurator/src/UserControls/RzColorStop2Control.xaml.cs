using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for RzColorStop2Control.xaml
    /// </summary>
    public partial class RzColorStop2Control : UserControl, INullablePropertyControl
    {
        public RzColorStop2Control()
        {
            InitializeComponent();
            this.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Once this many stops exist, the add button is disabled.
        /// </summary>
        private static int _MaximumStops = 7;

        /// <summary>
        /// A stop is inserted only if half the gap is at least 0.08, that is, the gap is at least
        /// 0.16.
        /// </summary>
        static double _AddMinimumSpace = 0.08;

        Slider _ActiveSlider = null;

        List<Slider> _Sliders = new List<Slider>();

        LinearGradientBrush _ActiveGradient = new LinearGradientBrush();

        /// <summary>
        /// This is the minimum distance, in slider units, kept between neighbouring stops. It is
        /// replaced by a measured value once the first active slider loads.
        /// </summary>
        double _SliderRangeOffset = 0.1;

        [Browsable(true)]
        public LinearGradientBrush ActiveGradient
        {
            get => _ActiveGradient;
            set
            {
                if (value != null)
                {
                    _ActiveGradient = value;
                    // Clearing the active slider lets the rebuild pick the first new slider and
                    // measure its thumb.
                    _ActiveSlider = null;

                    var v = _ActiveGradient;
                    GenerateColorStopsBasedOnGradient(v);

                    if (OnSelectedStopChanged != null) { OnSelectedStopChanged(this, new EventArgs()); }
                }
            }
        }

        private void GenerateColorStopsBasedOnGradient(LinearGradientBrush brush)
        {

            gridStops.Children.Clear();
            _Sliders.Clear();

            foreach (GradientStop g in brush.GradientStops)
            {
                var slider = GenerateSlider(g.Offset, g.Color);
                _Sliders.Add(slider);
                gridStops.Children.Add(slider);
                // With an empty gradient this never runs, and the previous fill stays.
                boxGradient.Fill = brush;

                if (_ActiveSlider == null)
                {
                    _ActiveSlider = slider;
                    // The thumb width is only known after the template is applied, so it is
                    // measured on Loaded.
                    _ActiveSlider.Loaded += _ActiveSlider_Loaded;
                }

                slider.GotFocus += new RoutedEventHandler(slider_GotFocus);
            }

            SelectFirstSlider();
            UpdateSliderRanges();
        }

        private SelectionDependentSlider GenerateSlider(double stopvalue, Color color)
        {
            SelectionDependentSlider slider = new SelectionDependentSlider();
            slider.Minimum = 0;
            slider.Maximum = 1;
            slider.Value = stopvalue;
            slider.Foreground = new SolidColorBrush(color);
            // SelectionDependentSlider uses the selection range as the allowed drag range.
            slider.IsSelectionRangeEnabled = true;
            slider.ValueChanged += slider_ValueChanged;

            return slider;
        }

        private void SelectFirstSlider()
        {
            if (_Sliders.Count > 0) { SelectSlider(_Sliders[0]); }
        }

        private void _ActiveSlider_Loaded(object sender, RoutedEventArgs e)
        {
            Track thumb = _ActiveSlider.Template.FindName("PART_Track", _ActiveSlider) as Track;
            if (thumb != null)
            {
                // The +1 is for the border -> Invisible Border
                double offset = Math.Round(thumb.Thumb.ActualWidth + 1, 0, MidpointRounding.ToEven);
                // For example, an 11 px thumb becomes 12, and on a 300 px control that gives 0.04.
                _SliderRangeOffset = offset / this.ActualWidth; // Pixel Range / Total Width Range
            }

            // The measurement is taken only once.
            _ActiveSlider.Loaded -= _ActiveSlider_Loaded;
        }


        private void UpdateSliderRanges()
        {
            // Each inner stop is bounded by its neighbours plus or minus the offset, so stops
            // cannot cross. For example, neighbours at 0.2 and 0.6 with offset 0.1 give a range of
            // 0.3 to 0.5.
            for (int i = 1; i < _Sliders.Count - 1; i++)
            {
                _Sliders[i].SelectionStart = _Sliders[i - 1].Value + _SliderRangeOffset;
                _Sliders[i].SelectionEnd = _Sliders[i + 1].Value - _SliderRangeOffset;

            }

            if (_Sliders.Count > 0)
            {
                // A single stop may move over the whole 0 to 1 range.
                _Sliders[0].SelectionStart = 0;
                _Sliders[0].SelectionEnd = 1;
            }

            if (_Sliders.Count > 1)
            {
                // The end stops stay bounded by 0 and 1 on their outer side.
                _Sliders[0].SelectionEnd = _Sliders[1].Value - _SliderRangeOffset;
                _Sliders[_Sliders.Count - 1].SelectionStart = _Sliders[_Sliders.Count - 2].Value + _SliderRangeOffset;
                _Sliders[_Sliders.Count - 1].SelectionEnd = 1;
            }

            EnableAddButton();
            EnableDeleteButton();
        }

        private void UpdateGradientFill()
        {
            // The gradient is horizontal, and stops follow the order of _Sliders.
            LinearGradientBrush gradient = new LinearGradientBrush();
            gradient.StartPoint = new Point(0, 0.5);
            gradient.EndPoint = new Point(1, 0.5);
            foreach (Slider val in _Sliders)
            {
                SolidColorBrush b = val.Foreground as SolidColorBrush;
                if (b != null)
                {
                    GradientStop g = new GradientStop(b.Color, val.Value);
                    gradient.GradientStops.Add(g);
                }
            }
            // The field is set directly rather than through the property, so the sliders are not
            // rebuilt while one is being dragged.
            _ActiveGradient = gradient;
            boxGradient.Fill = _ActiveGradient;

        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ranges are updated first so the neighbours' bounds follow the moved stop.
            UpdateSliderRanges();
            UpdateGradientFill();

            if (OnPatternChanged != null) { OnPatternChanged(this, new EventArgs()); }
        }

        void slider_GotFocus(object sender, RoutedEventArgs e)
        {
            foreach (Slider slider in _Sliders)
            {
                slider.Background = Brushes.White;
            }

            SelectSlider(sender as Slider);
            if (OnSelectedStopChanged != null) { OnSelectedStopChanged(this, new EventArgs()); }
        }

        public Color StopColorValue
        {
            get
            {
                if (_ActiveSlider != null)
                {
                    SolidColorBrush b = _ActiveSlider.Foreground as SolidColorBrush;
                    return b.Color;
                }
                // With no active stop, the colour reads as transparent.
                return Colors.Transparent;
            }
            set
            {
                if (_ActiveSlider != null)
                {
                    _ActiveSlider.Foreground = new SolidColorBrush(value);
                    UpdateGradientFill();
                    if (OnPatternChanged != null) { OnPatternChanged(this, new EventArgs()); }
                }
            }
        }

        public event EventHandler OnSelectedStopChanged;

        public event EventHandler OnPatternChanged;

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            double firstvalue = 0;
            double lastvalue = 1;

            if (_ActiveSlider != null)
            {
                firstvalue = _ActiveSlider.Value;
                int index = _Sliders.IndexOf(_ActiveSlider);

                if (index < _Sliders.Count - 1)
                {
                    lastvalue = _Sliders[index + 1].Value;
                }

                // The new stop goes at the midpoint between the active stop and the next one, or 1
                // for the last stop. For example, 0.2 and 0.6 give 0.4.
                double spacefrombutton = (lastvalue - firstvalue) / 2;

                if (spacefrombutton >= _AddMinimumSpace)
                {
                    index = index + 1;
                    // The brush is cloned and assigned through the property, which rebuilds all
                    // sliders and raises OnSelectedStopChanged. The new stop copies the active
                    // stop's colour.
                    LinearGradientBrush tg = _ActiveGradient.Clone();
                    tg.GradientStops.Insert(index, new GradientStop((_ActiveSlider.Foreground as SolidColorBrush).Color, firstvalue + spacefrombutton));
                    ActiveGradient = tg;
                    // The rebuild creates new slider instances, so the inserted stop is looked up
                    // by index.
                    SelectSlider(_Sliders[index]);
                }
                else
                {
                    // Otherwise, gaps are scanned from 0 up to each stop in order. The first wide
                    // enough gap gets a stop coloured like the stop to its right.
                    firstvalue = 0;

                    for (int i = 0; i < _Sliders.Count; i++)
                    {
                        lastvalue = _Sliders[i].Value;
                        spacefrombutton = (lastvalue - firstvalue) / 2;

                        if (spacefrombutton >= _AddMinimumSpace)
                        {
                            LinearGradientBrush tg = _ActiveGradient.Clone();
                            tg.GradientStops.Insert(i, new GradientStop((_Sliders[i].Foreground as SolidColorBrush).Color, firstvalue + spacefrombutton));
                            ActiveGradient = tg;
                            SelectSlider(_Sliders[i]);
                            break;
                        }

                        firstvalue = lastvalue;
                    }

                    // If no gap is wide enough, nothing is inserted.
                    UpdateSliderRanges();

                }

                EnableAddButton();
                EnableDeleteButton();
            }
        }

        private void SelectSlider(Slider slider)
        {
            if (_ActiveSlider != null) { _ActiveSlider.Background = Brushes.White; }

            _ActiveSlider = slider;
            if (_ActiveSlider != null) { _ActiveSlider.Background = Brushes.Lime; }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (_ActiveSlider != null)
            {
                Slider slider = _ActiveSlider;
                _Sliders.Remove(slider);
                gridStops.Children.Remove(slider);
                // The gradient is rebuilt from the remaining sliders, so the removed stop drops
                // out.
                UpdateGradientFill();

                EnableAddButton();
                EnableDeleteButton();
                // After a delete, the first stop becomes active.
                SelectFirstSlider();

                if (OnPatternChanged != null) { OnPatternChanged(this, new EventArgs()); }
            }

        }

        private void EnableAddButton()
        {
            var tg = _ActiveGradient.Clone();

            // An empty gradient or the null state disables the whole control, not just the add
            // button.
            if(tg.GradientStops.Count == 0 || IsNullPropertyValue)
            {
                btnAdd.IsEnabled = false;
                this.IsEnabled = false;
                return;
            }
            this.IsEnabled = true;

            btnAdd.IsEnabled = (_Sliders.Count < _MaximumStops);
        }

        private void EnableDeleteButton()
        {
            // At least one stop must always remain.
            btnDelete.IsEnabled = _Sliders.Count > 1;
        }


        private bool _IsNullPropertyValue = false;
        public bool IsNullPropertyValue
        {
            get => _IsNullPropertyValue;
            set
            {
                _IsNullPropertyValue = value;
                if (_IsNullPropertyValue == true)
                {
                    // The null state shows one null-coloured stop at 0. _ActiveGradient is
                    // untouched, but clearing the state restores only the fill, not the sliders.
                    boxGradient.Fill = RZSHAREDPALETTE.NullPatternValue;

                    LinearGradientBrush gradient = new LinearGradientBrush();
                    gradient.StartPoint = new Point(0, 0.5);
                    gradient.EndPoint = new Point(1, 0.5);
                    GradientStop g = new GradientStop(RZSHAREDPALETTE.NullPatternValue.Color, 0);
                    gradient.GradientStops.Add(g);

                    // Rebuilding here also disables the control, through EnableAddButton.
                    GenerateColorStopsBasedOnGradient(gradient);
                }
                else
                {
                    boxGradient.Fill = _ActiveGradient;

                }

                
            }
        }
    }

    /// <summary>
    /// This slider keeps its thumb between SelectionStart and SelectionEnd.
    /// </summary>
    public class SelectionDependentSlider : Slider
    {
        protected override void OnThumbDragCompleted(System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (IsSelectionRangeEnabled)
            {
                // A drag can overshoot between delta checks, so the value is clamped when the drag
                // ends.
                if (Value > SelectionEnd)
                {
                    Value = SelectionEnd;
                }
                if (Value < SelectionStart)
                {
                    Value = SelectionStart;
                }
            }
            base.OnThumbDragCompleted(e);
        }
        protected override void OnThumbDragDelta(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (IsSelectionRangeEnabled)
            {
                // Only movement past the bound is blocked, and dragging back inward still works.
                // This assumes horizontal orientation.
                if (Value >= SelectionEnd && e.HorizontalChange > 0)
                {
                    e.Handled = true;
                    return;
                }
                if (Value <= SelectionStart && e.HorizontalChange < 0)
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnThumbDragDelta(e);
        }
    }

}
