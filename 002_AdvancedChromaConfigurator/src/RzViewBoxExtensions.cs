/*
 * Adds a Viewbox extension that reports its current scale as the viewbox's rendered width divided
 * by its child's rendered width.
 */
using System.Windows;
using System.Windows.Controls;

namespace AdvancedChromaConfigurator
{
    public static class RzViewBoxExtensions
    {
        public static double GetScaleFactor(this Viewbox viewbox)
        {
            // A missing or non-FrameworkElement child gives NaN. A child width of 0 makes the
            // division give infinity or NaN.
            if (viewbox.Child == null || viewbox.Child is FrameworkElement == false)
                return double.NaN;

            FrameworkElement child = viewbox.Child as FrameworkElement;
            return viewbox.ActualWidth / child.ActualWidth;
        }
    }
}
