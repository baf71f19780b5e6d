using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Heat map frequency slider (0 to 0.9): how far down the heat colours reach.
    /// </summary>
    public partial class RzColorThumbSlider : RzColorSliderBase
    {
        public RzColorThumbSlider()
        {
            InitializeComponent();
            // Hands this XAML's slider and its low and high labels to the base class.
            SetControls(sliderFrequency, labelLow, labelHigh);
            Background = Brushes.Transparent;
        }
    }
}
