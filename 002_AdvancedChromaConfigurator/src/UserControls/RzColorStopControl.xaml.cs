/*
 * Edits the stops of a linear gradient with one 0–1 slider per stop. Each slider's value holds the
 * stop's offset and its Foreground brush holds the stop's color. Moving a slider or setting
 * StopColorValue rebuilds _ActiveGradient from the sliders and shows it in boxGradient. Focusing a
 * slider makes it the active stop and raises OnSelectedStopChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for RzColorStopControl.xaml
    /// </summary>
    public partial class RzColorStopControl : UserControl
    {
        public RzColorStopControl()
        {
            InitializeComponent();
            this.Background = Brushes.Transparent;
        }

        /// <summary>
        /// This is the stop that StopColorValue reads and recolors. It stays null until a gradient
        /// with at least one stop is assigned.
        /// </summary>
        Slider _ActiveSlider = null;

        List<Slider> _Sliders = new List<Slider>();

        LinearGradientBrush _ActiveGradient = new LinearGradientBrush();

        [Browsable(true)]
        public LinearGradientBrush ActiveGradient
        {
            get => _ActiveGradient;
            set
            {
                // Old sliders are discarded. With zero stops the grid ends up empty, no slider is
                // active and boxGradient keeps its old fill, because the fill is set only inside
                // the loop.
                _ActiveGradient = value;
                this.gridStops.Children.Clear();
                this._Sliders.Clear();
                _ActiveSlider = null;
                foreach (GradientStop g in _ActiveGradient.GradientStops)
                {
                    Slider s = new Slider();
                    s.Minimum = 0;
                    s.Maximum = 1;
                    s.Value = g.Offset;
                    s.Foreground = new SolidColorBrush(g.Color);
                    // The handler is subscribed after Value is set, so building the sliders does
                    // not rebuild the gradient.
                    s.ValueChanged += new RoutedPropertyChangedEventHandler<double>(slider_ValueChanged);
                    _Sliders.Add(s);
                    gridStops.Children.Add(s);
                    boxGradient.Fill = _ActiveGradient;

                    // The first stop becomes active, but it is not highlighted until a slider gets
                    // focus.
                    if (_ActiveSlider == null)
                    {
                        _ActiveSlider = s;
                    }

                    s.GotFocus += new RoutedEventHandler(slider_GotFocus);
                }

                if (OnSelectedStopChanged != null) { OnSelectedStopChanged(this, new EventArgs()); }
            }
        }

        private void UpdateGradientFill()
        {
            // Builds a new brush instead of editing the assigned one, copying only colors and
            // offsets in slider order, e.g. red at 0 and blue moved from 0.6 to 0.8 gives stops
            // (red, 0) and (blue, 0.8).
            LinearGradientBrush gradient = new LinearGradientBrush();
            foreach (Slider val in _Sliders)
            {
                SolidColorBrush b = val.Foreground as SolidColorBrush;
                if (b != null)
                {
                    GradientStop g = new GradientStop(b.Color, val.Value);
                    gradient.GradientStops.Add(g);
                }
            }
            _ActiveGradient = gradient;
            boxGradient.Fill = _ActiveGradient;
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateGradientFill();
        }

        void slider_GotFocus(object sender, RoutedEventArgs e)
        {
            _ActiveSlider = sender as Slider;
            foreach (Slider slider in _Sliders)
            {
                // All sliders are reset first so that only the focused one stays lime.
                slider.Background = Brushes.White;
            }
            _ActiveSlider.Background = Brushes.Lime;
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
                // With no active stop the getter returns Transparent and the setter does nothing.
                return Colors.Transparent;
            }
            set
            {
                if (_ActiveSlider != null)
                {
                    _ActiveSlider.Foreground = new SolidColorBrush(value);
                    UpdateGradientFill();
                }
            }
        }

        public event EventHandler OnSelectedStopChanged;
    }
}
