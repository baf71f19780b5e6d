/*
 * Maps a bool to Visible or Collapsed for one-way bindings, and swaps the two when the converter
 * parameter is "Inverted"; for example, true with "Inverted" gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AdvancedChromaConfigurator
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public sealed class InvertableBooleanToVisibilityConverter : IValueConverter
    {
        enum Parameters
        {
            Normal, Inverted
        }

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var boolValue = (bool)value;
            // The parameter must be exactly "Normal" or "Inverted", since any other string or a
            // missing one makes Enum.Parse throw; a value that is not a bool already fails the
            // cast above.
            var direction = (Parameters)Enum.Parse(typeof(Parameters), (string)parameter);

            if (direction == Parameters.Inverted)
                return !boolValue ? Visibility.Visible : Visibility.Collapsed;

            return boolValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
