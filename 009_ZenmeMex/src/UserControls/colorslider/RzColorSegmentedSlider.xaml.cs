using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Key-stroke frequency threshold slider (0 to 1, in steps of 0.1, one per key colour).
    /// </summary>
    public partial class RzColorSegmentedSlider : RzColorSliderBase
    {
        public RzColorSegmentedSlider()
        {
            InitializeComponent();
            // Hands this XAML's slider and its low and high labels to the base class.
            SetControls(sliderFrequency, labelLow, labelHigh);
            Background = Brushes.Transparent;
        }
    }
}
