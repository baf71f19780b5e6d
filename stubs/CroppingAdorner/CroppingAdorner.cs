// Stands in for the CroppingAdorner WPF control (CodeProject, DAP.Adorners), which no package registry serves: a crop rectangle with corner thumbs over an element.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DAP.Adorners
{
    /// <summary>
    /// Adorner that shows a clipping rectangle over its element, shades what lies outside it, and lets the
    /// user resize it by four corner thumbs; raises <see cref="CropChanged"/> whenever the rectangle changes.
    /// </summary>
    public class CroppingAdorner : Adorner
    {
        public static readonly RoutedEvent CropChangedEvent = EventManager.RegisterRoutedEvent(
            "CropChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CroppingAdorner));

        private const double _ThumbSize = 10;
        private const double _MinSize = 4;

        private readonly VisualCollection _Visuals;
        private readonly Thumb _ThumbTopLeft;
        private readonly Thumb _ThumbTopRight;
        private readonly Thumb _ThumbBottomLeft;
        private readonly Thumb _ThumbBottomRight;
        private Rect _ClippingRectangle;

        public CroppingAdorner(UIElement adornedElement, Rect rcInit)
            : base(adornedElement)
        {
            _Visuals = new VisualCollection(this);
            _ClippingRectangle = rcInit;

            _ThumbTopLeft = CreateThumb(Cursors.SizeNWSE, ThumbTopLeft_DragDelta);
            _ThumbTopRight = CreateThumb(Cursors.SizeNESW, ThumbTopRight_DragDelta);
            _ThumbBottomLeft = CreateThumb(Cursors.SizeNESW, ThumbBottomLeft_DragDelta);
            _ThumbBottomRight = CreateThumb(Cursors.SizeNWSE, ThumbBottomRight_DragDelta);
        }

        /// <summary>
        /// Raised when the user changes the clipping rectangle.
        /// </summary>
        public event RoutedEventHandler CropChanged
        {
            add { AddHandler(CropChangedEvent, value); }
            remove { RemoveHandler(CropChangedEvent, value); }
        }

        /// <summary>
        /// The crop rectangle, in the adorned element's coordinates.
        /// </summary>
        public Rect ClippingRectangle
        {
            get { return _ClippingRectangle; }
            set
            {
                _ClippingRectangle = value;
                InvalidateArrange();
                InvalidateVisual();
            }
        }

        private Thumb CreateThumb(Cursor cursor, DragDeltaEventHandler handler)
        {
            Thumb thumb = new Thumb();
            thumb.Width = _ThumbSize;
            thumb.Height = _ThumbSize;
            thumb.Cursor = cursor;
            thumb.DragDelta += handler;
            _Visuals.Add(thumb);
            return thumb;
        }

        private void ThumbTopLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Resize(e.HorizontalChange, e.VerticalChange, -e.HorizontalChange, -e.VerticalChange);
        }

        private void ThumbTopRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Resize(0, e.VerticalChange, e.HorizontalChange, -e.VerticalChange);
        }

        private void ThumbBottomLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Resize(e.HorizontalChange, 0, -e.HorizontalChange, e.VerticalChange);
        }

        private void ThumbBottomRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Resize(0, 0, e.HorizontalChange, e.VerticalChange);
        }

        /// <summary>
        /// Moves the rectangle's edges, keeping it inside the adorned element and no smaller than the minimum.
        /// </summary>
        private void Resize(double dx, double dy, double dwidth, double dheight)
        {
            Size bounds = AdornedElement.RenderSize;
            double left = _ClippingRectangle.Left + dx;
            double top = _ClippingRectangle.Top + dy;
            double right = left + Math.Max(_MinSize, _ClippingRectangle.Width + dwidth);
            double bottom = top + Math.Max(_MinSize, _ClippingRectangle.Height + dheight);

            left = Math.Max(0, Math.Min(left, right - _MinSize));
            top = Math.Max(0, Math.Min(top, bottom - _MinSize));
            if (bounds.Width > 0) { right = Math.Min(right, bounds.Width); }
            if (bounds.Height > 0) { bottom = Math.Min(bottom, bounds.Height); }

            ClippingRectangle = new Rect(left, top, Math.Max(_MinSize, right - left), Math.Max(_MinSize, bottom - top));
            RaiseEvent(new RoutedEventArgs(CropChangedEvent, this));
        }

        protected override int VisualChildrenCount
        {
            get { return _Visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _Visuals[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            ArrangeThumb(_ThumbTopLeft, _ClippingRectangle.TopLeft);
            ArrangeThumb(_ThumbTopRight, _ClippingRectangle.TopRight);
            ArrangeThumb(_ThumbBottomLeft, _ClippingRectangle.BottomLeft);
            ArrangeThumb(_ThumbBottomRight, _ClippingRectangle.BottomRight);
            return finalSize;
        }

        private void ArrangeThumb(Thumb thumb, Point center)
        {
            thumb.Arrange(new Rect(center.X - _ThumbSize / 2, center.Y - _ThumbSize / 2, _ThumbSize, _ThumbSize));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect whole = new Rect(AdornedElement.RenderSize);
            Geometry outside = new CombinedGeometry(GeometryCombineMode.Exclude,
                                                    new RectangleGeometry(whole),
                                                    new RectangleGeometry(_ClippingRectangle));
            drawingContext.DrawGeometry(new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)), null, outside);
            drawingContext.DrawRectangle(null, new Pen(Brushes.White, 1), _ClippingRectangle);
        }
    }
}
