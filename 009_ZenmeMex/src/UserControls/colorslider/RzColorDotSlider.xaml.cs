/*
 * Hands its slider and its two label boxes to RzColorSliderBase, which holds all the value, label
 * and color logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenmeMex.UserControls
{
    public partial class RzColorDotSlider : RzColorSliderBase
    {
        public RzColorDotSlider()
        {
            InitializeComponent();
            SetControls(sliderFrequency, labelLow, labelHigh);
            Background = Brushes.Transparent;
        }
    }
}
