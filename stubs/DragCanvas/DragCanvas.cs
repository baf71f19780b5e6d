// Stands in for Josh Smith's DragCanvas WPF control (WPF.JoshSmith.Controls), which no package registry serves: a Canvas whose children the user drags with the mouse.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPF.JoshSmith.Controls
{
    /// <summary>
    /// Canvas whose child elements can be moved with the left mouse button; a dragged element stays inside the canvas.
    /// </summary>
    public class DragCanvas : Canvas
    {
        private UIElement _ElementBeingDragged;
        private Point _OrigCursorLocation;
        private double _OrigLeft;
        private double _OrigTop;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            _ElementBeingDragged = FindCanvasChild(e.Source as DependencyObject);
            if (_ElementBeingDragged == null)
            {
                return;
            }

            _OrigCursorLocation = e.GetPosition(this);
            _OrigLeft = GetCoordinate(GetLeft(_ElementBeingDragged));
            _OrigTop = GetCoordinate(GetTop(_ElementBeingDragged));
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (_ElementBeingDragged == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point cursor = e.GetPosition(this);
            double left = _OrigLeft + (cursor.X - _OrigCursorLocation.X);
            double top = _OrigTop + (cursor.Y - _OrigCursorLocation.Y);

            Size size = _ElementBeingDragged.RenderSize;
            double maxLeft = Math.Max(0, (double.IsNaN(Width) ? ActualWidth : Width) - size.Width);
            double maxTop = Math.Max(0, (double.IsNaN(Height) ? ActualHeight : Height) - size.Height);

            SetLeft(_ElementBeingDragged, Math.Max(0, Math.Min(left, maxLeft)));
            SetTop(_ElementBeingDragged, Math.Max(0, Math.Min(top, maxTop)));
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            _ElementBeingDragged = null;
        }

        /// <summary>
        /// The direct child of this canvas that holds the given element, or null.
        /// </summary>
        private UIElement FindCanvasChild(DependencyObject depObj)
        {
            while (depObj != null)
            {
                UIElement elem = depObj as UIElement;
                if (elem != null && Children.Contains(elem))
                {
                    return elem;
                }
                depObj = (depObj is Visual) ? VisualTreeHelper.GetParent(depObj) : LogicalTreeHelper.GetParent(depObj);
            }
            return null;
        }

        private static double GetCoordinate(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }
    }
}
