using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ZenmeMex
{
    /// <summary>
    /// A key's colour and where its count stands among all counts (0 to 1).
    /// </summary>
    public struct SpecificColor
    {
        public Color color;
        public double colorFrequency;
    }

    /// <summary>
    /// Where a gradient reaches its outer colour, and the brush opacity.
    /// </summary>
    public struct ColorInfo
    {
        public double colorOffset;
        public double colorOpacity;

        public ColorInfo(double offset, double opacity)
        {
            colorOffset = offset;
            colorOpacity = opacity;
        }
    }

    /// <summary>
    /// Colours key-stroke counts by their place in the distribution of all counts of the map:
    /// the share of counts that are not higher picks one of the ten key-stroke colours.
    /// </summary>
    public class ColorDistribution
    {
        public Color _InnerColor = Colors.Red;
        public Color _OuterColor = Colors.Transparent;

        private List<int> _SortedValues = new List<int>();

        /// <summary>
        /// Sets the counts the colours are spread over.
        /// </summary>
        public void SetDistribution(List<int> values)
        {
            // Copies before sorting, so the caller's list keeps its order.
            _SortedValues = new List<int>(values);
            _SortedValues.Sort();
        }

        /// <summary>
        /// The share (0 to 1) of the counts that are lower than or equal to the value.
        /// </summary>
        private double GetFrequency(int value)
        {
            // With no counts, every value gets frequency 0 instead of dividing by zero.
            if (_SortedValues.Count == 0)
            {
                return 0;
            }

            // Example: counts {1, 3, 3, 8} and value 3 give 3 not higher, so 3 / 4 = 0.75.
            int notHigher = _SortedValues.Count(v => v <= value);
            return (double)notHigher / _SortedValues.Count;
        }

        public SpecificColor GetColorByDistribution(int value)
        {
            SpecificColor sc = new SpecificColor();
            sc.colorFrequency = GetFrequency(value);

            // The first offset that is not below the frequency picks the colour. A frequency above
            // every offset falls back to the last colour.
            int index = RzUiHelper.KeystrokesMultiColorOffset.Length - 1;
            for (int i = 0; i < RzUiHelper.KeystrokesMultiColorOffset.Length; i++)
            {
                if (sc.colorFrequency <= RzUiHelper.KeystrokesMultiColorOffset[i])
                {
                    index = i;
                    break;
                }
            }

            sc.color = (Color)ColorConverter.ConvertFromString(RzUiHelper.KeystrokesMultiColors[index]);
            return sc;
        }

        public ColorInfo GetGradientStopOffset(int value)
        {
            double frequency = GetFrequency(value);
            // The same frequency is both the gradient offset and the opacity, so both rise
            // together from 0 to 1.
            return new ColorInfo(frequency, frequency);
        }
    }
}
