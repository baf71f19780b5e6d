/*
 * Builds a legend of lighting layer effects, split into a key-press list and an automatic list.
 * Each effect pairs a label with a brush. The two Add methods turn an effect into a fixed-height
 * horizontal row holding a colour swatch and the label, then append it to the matching panel. Both
 * Add methods share one running row count, and once that count passes five, each further row grows
 * the surrounding polygon by one row height. The parameterless constructor fills the control with
 * a sample pair, while the array constructor routes each effect by its type string.
 */
namespace AdvancedChromaConfigurator.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for RzDetailIndicator.xaml
    /// </summary>
    public partial class RzDetailIndicator : UserControl
    {
        private enum LayerEffectType
        {
            None,
            Ripple,
            Static,
        }

        /// <summary>
        /// Holds the text shown in a row and the brush painted into its swatch; the text also
        /// decides, in the array constructor, which panel the row goes to.
        /// </summary>
        public struct LayerEffect
        {
            internal string LayerEffectType;

            internal Brush RectBrush;
        }

        /// <summary>
        /// Height of every effect row and the amount the polygon grows per extra row; both
        /// constructors set it to 21 before adding rows, since rows built while it is still zero
        /// would get zero height.
        /// </summary>
        private int StackPanelUnitHeight;

        /// <summary>
        /// Counts rows added to both panels together, not per panel.
        /// </summary>
        private int EffectSum;

        public RzDetailIndicator()
        {
            InitializeComponent();

            this.Background = Brushes.Transparent;

            sampleIndicator.ColorValue = Colors.Red;

            StackPanelUnitHeight = 21;

            EffectSum = 0;

            var blueRipple = GetRippleLayerEffect("#FF2300FD", "#FF7A0000");

            var spectrumCycling = GetSpectrumCyclingEffect();

            AddEffectOnKeyPress(blueRipple);

            AddEffectOnAutomatic(spectrumCycling);
            
        }

        /// <summary>
        /// Rows appear in array order; only an exact, case-sensitive "Ripple" goes to the key-press
        /// panel, and any other string, null included, goes to the automatic panel.
        /// </summary>
        public RzDetailIndicator(LayerEffect[] Effects)
        {
            InitializeComponent();

            this.Background = Brushes.Transparent;

            StackPanelUnitHeight = 21;

            EffectSum = 0;

            foreach (LayerEffect effect in Effects)
            {
                if (effect.LayerEffectType == "Ripple")
                    AddEffectOnKeyPress(effect);
                else
                    AddEffectOnAutomatic(effect);
            }
        }

        public void AddEffectOnKeyPress(LayerEffect effect)
        {
            EffectSum++;

            TextBlock effectText = new TextBlock();
            effectText.Text = effect.LayerEffectType;
            effectText.TextWrapping = System.Windows.TextWrapping.Wrap;
            effectText.FontSize = 13;
            effectText.Margin = new System.Windows.Thickness(3, 3, 0, 0);
            effectText.Foreground = new SolidColorBrush(Colors.White);
            effectText.FontFamily = new FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

            RzColorRichIndicator typeIndicator = new RzColorRichIndicator();
            typeIndicator.RectBrush = effect.RectBrush;
            typeIndicator.Margin = new Thickness(0, 3, 0, 0);

            StackPanel sp = new StackPanel();
            sp.Height = this.StackPanelUnitHeight;
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(typeIndicator);
            sp.Children.Add(effectText);

            this.spKeyPress.Children.Add(sp);

            // The first five rows leave the polygon unchanged; the sixth adds 21 to its height,
            // the seventh another 21, whichever panel each row went to.
            if (EffectSum > 5)
                ResizePolygon();
        }

        public void AddEffectOnAutomatic(LayerEffect effect)
        {
            EffectSum++;

            TextBlock effectText = new TextBlock();
            effectText.Text = effect.LayerEffectType;
            effectText.TextWrapping = System.Windows.TextWrapping.Wrap;
            effectText.FontSize = 13;
            effectText.Margin = new System.Windows.Thickness(3, 3, 0, 0);
            effectText.Foreground = new SolidColorBrush(Colors.White);
            effectText.FontFamily = new FontFamily("/AdvancedChromaConfigurator;component/Resources/Fonts/IxtelinF5/#IxtelinF5 Th");

            RzColorRichIndicator typeIndicator = new RzColorRichIndicator();
            typeIndicator.RectBrush = effect.RectBrush;
            typeIndicator.Margin = new Thickness(0, 3, 0, 0);

            StackPanel sp = new StackPanel();
            sp.Height = this.StackPanelUnitHeight;
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(typeIndicator);
            sp.Children.Add(effectText);

            this.spAutomatic.Children.Add(sp);

            if (EffectSum > 5)
                ResizePolygon();
        }

        private LayerEffect GetRippleLayerEffect(Color color1, Color color2)
        {
            LinearGradientBrush linearGradient = new LinearGradientBrush();

            // Points are relative to the swatch bounds, so the gradient runs nearly left to right,
            // from color1 at the left edge to color2 about 92% across, with color2 filling the
            // rest.
            linearGradient.StartPoint = new Point(0.009, 0.482);
            linearGradient.EndPoint = new Point(0.921, 0.5);
            linearGradient.GradientStops.Add(new GradientStop(color1, 0.0));
            linearGradient.GradientStops.Add(new GradientStop(color2, 1));

            LayerEffect rippleEffect;

            rippleEffect.LayerEffectType = "Ripple";

            rippleEffect.RectBrush = linearGradient;

            return rippleEffect;
        }

        /// <summary>
        /// Builds the same brush as the Color overload, but parses both colours with the WPF
        /// ColorConverter; a string it cannot parse makes the call throw.
        /// </summary>
        private LayerEffect GetRippleLayerEffect(string ColorHexStr1, string ColorHexStr2)
        {
            LayerEffect rippleEffect;
            
            rippleEffect.LayerEffectType = "Ripple";

            LinearGradientBrush linearGradient = new LinearGradientBrush();
            
            linearGradient.StartPoint = new Point(0.009, 0.482);

            linearGradient.EndPoint = new Point(0.921, 0.5);

            Color color1 = (Color)ColorConverter.ConvertFromString(ColorHexStr1);
            Color color2 = (Color)ColorConverter.ConvertFromString(ColorHexStr2);

            linearGradient.GradientStops.Add(new GradientStop(color1, 0.0));
            linearGradient.GradientStops.Add(new GradientStop(color2, 1));

            rippleEffect.RectBrush = linearGradient;

            return rippleEffect;
        }

        private LayerEffect GetSpectrumCyclingEffect()
        {
            LayerEffect effect;

            effect.LayerEffectType = "SpectrumCycling";

            // FindResource searches this control, its ancestors and the application resources, and
            // throws if the key is absent, which would fail the parameterless constructor.
            Canvas c = (Canvas)this.FindResource("Canvas_ColorSpectrum");

            VisualBrush vb = new VisualBrush(c);

            effect.RectBrush = vb;

            return effect;
        }

        public void ResizePolygon()
        {
            // Grows by exactly one row height per call; the height is never reduced in this
            // control.
            DetailPolygon.Height += StackPanelUnitHeight;
        }
    }
}
