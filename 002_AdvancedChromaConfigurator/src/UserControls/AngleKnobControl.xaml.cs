/*
 * Turns mouse drags over a circular canvas into a value on the knob element and formats values for
 * display. While the left button is held, the control captures the mouse so that drags outside its
 * bounds keep updating. Each move converts the pointer position to a clockwise angle from the top
 * of the circle, scales it to the knob's range and raises OnValueChanged. ValueAngleConverter maps
 * a value, minimum and maximum to degrees for binding, and ValueTextConverter shows a value with
 * two decimals.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace AdvancedChromaConfigurator.UserControls
{
    /// <summary>
    /// Interaction logic for AngleKnobControl.xaml
    /// </summary>
    public partial class AngleKnobControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Bounds checked only by the Value setter; they are separate from knob.Minimum and
        /// knob.Maximum, which the drag math uses.
        /// </summary>
        double _Minimum = 0;
        double _Maximum = 359;

        public AngleKnobControl()
        {
            InitializeComponent();
            // A transparent background, unlike a null one, makes the whole control area
            // hit-testable, so the mouse handlers fire between drawn shapes too.
            this.Background = Brushes.Transparent;
        }
        private void Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void Ellipse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
        private void Ellipse_MouseMove(object sender, MouseEventArgs e)
        {

        }
        public event EventHandler OnValueChanged;

        public double Value
        {
            get
            {
                return knob.Value;
            }
            // Values outside 0 to 359 are dropped without error, and this setter never raises
            // OnValueChanged, even when it changes the knob.
            set
            {
                if (value >= _Minimum && value <= _Maximum)
                {
                    knob.Value = value;
                }
            }
        }

        private void UserControl_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            this.ReleaseMouseCapture();
        }

        private void UserControl_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Marking the press handled keeps parent elements from acting on it.
                e.Handled = true;
                this.CaptureMouse();
            }
        }

        private void UserControl_MouseMove_1(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!this.IsMouseCaptured)
                {
                    this.CaptureMouse();
                }
                Point pos = e.GetPosition(canvasMain);
                // The radius 150 places the circle's centre at (150, 150) in canvasMain
                // coordinates.
                double angle = GetAngleR(pos, 150);
                // Example: with a knob range of 0 to 359 and the pointer straight right of centre
                // (angle π/2), val is 359 × 0.25 = 89.75.
                double val = (knob.Maximum - knob.Minimum) * angle / (Math.PI * 2);
                // Results below 5 snap to 0, so a drag just clockwise of the top of the circle
                // reads as exactly 0.
                knob.Value = (val < 5)? 0:val;
                // Raised on every move while the button is held, even when the value did not
                // change.
                if (OnValueChanged != null)
                {
                    OnValueChanged(this, new EventArgs());
                }

            }

        }
        /// <summary>
        /// Measures the pointer's angle in radians, clockwise from straight up, around the centre
        /// (radius, radius). Acos of the upward offset over the distance gives 0 to π on either
        /// side, and points left of centre are mirrored to 2π minus that. Example: (300, 150) gives
        /// acos(0) = π/2, and (0, 150) gives 3π/2. At the exact centre the distance is 0, the
        /// division yields NaN, and 0 is returned.
        /// </summary>
        private static double GetAngleR(Point pos, double radius)
        {
            Point center = new Point(radius, radius);
            double opp = Math.Abs(center.X - pos.X);
            double adj = Math.Abs(center.Y - pos.Y);
            double hyp = Math.Sqrt(opp * opp + adj * adj);
            double angle = Math.Acos((center.Y - pos.Y) / hyp);
            if (pos.X < radius)
            {
                angle = 2 * Math.PI - angle;
            }
            return (Double.IsNaN(angle))? 0:angle;
        }
    }

    public class ValueAngleConverter : IMultiValueConverter
    {
        public object Convert(
           object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the values in the order value, minimum, maximum, each boxed as double; any
            // other type throws InvalidCastException.
            double val = (double)values[0];
            double min = (double)values[1];
            double max = (double)values[2];
            return GetAngle(val, max, min);
        }

        public object[] ConvertBack(
            object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static double GetAngle(double value, double maximum, double minimum)
        {
            // Only the width of the range scales the value: value 359 over 0 to 359 gives 360, and
            // that exact full turn is replaced with 359.999 so the angle stays just below 360
            // degrees.
            double retAngle = value / (maximum - minimum) * 360;
            if (retAngle == 360)
            {
                retAngle = 359.999;
            }
            return retAngle;
        }
    }

    public class ValueTextConverter : IValueConverter
    {
        public object Convert(
           object value, Type targetType, object parameter, CultureInfo culture)
        {
            double val = (double)value;
            // String.Format without a provider uses the current thread culture, not the culture
            // argument, so 89.75 shows as 89.75 or 89,75 depending on that culture.
            return String.Format("{0:F2}", val);
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
