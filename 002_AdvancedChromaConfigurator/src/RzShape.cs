using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using Ixtelin.ChromaCoreManager.Common;

namespace AdvancedChromaConfigurator
{
    /// <summary>
    /// Draws either a polygon built from Points or a rounded rectangle, then an indicator or the
    /// fill, then a selection outline.
    /// </summary>
    public class RzShape : Shape
    {
        #region Globals
        private static double trianglesegementlength = 6d;
        private System.Windows.Rect _Rect;
        private StreamGeometry _Geometry;
        /// <summary>
        /// Static brushes and pens are read from settings when the type initializes, so a malformed
        /// colour string makes every use of RzShape fail.
        /// </summary>
        private static Color _IndicatorFill = (Color)ColorConverter.ConvertFromString(Properties.Settings.Default.IndicatorFill);
        private bool _IsSelected;
        private Rectangle indicatorPoint;
        private Point _TranslatedLocation;
        private PointCollection _Points = new PointCollection();
        private bool _IsShowingIndicator = true;
        private static Pen _SelectedPen = new Pen(Brushes.Lime, Properties.Settings.Default.IndicatorStrokeThickness);
        private static SolidColorBrush _IndicatorTriangleBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Properties.Settings.Default.IndicatorTriangleFill));
        private bool _bAllowSelect = true;
        #endregion 

        #region Constructor
        public RzShape()
        {
            this.KeyInfo = null;
            this.StrokeThickness = 1.0;
            this.IsEffectEnabled = true;
        }
        #endregion

        #region Abstract Class Implementation

        /// <summary>
        /// A polygon is used once Points has at least 3 points; otherwise the layout rectangle is
        /// used.
        /// </summary>
        protected override System.Windows.Media.Geometry DefiningGeometry {
            get {
                if (this._Geometry != null)
                    return this._Geometry;
                return new RectangleGeometry(this._Rect);
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Insets half a stroke on the left and top and one and a half strokes on the right and
            // bottom, clamped at 0. For example, 40x40 with stroke 1 gives (0.5, 0.5, 38.5, 38.5).
            double halfStroke = this.StrokeThickness / 2.0;
            this._Rect = new System.Windows.Rect(halfStroke, halfStroke, System.Math.Max(0.0, finalSize.Width - this.StrokeThickness - halfStroke), System.Math.Max(0.0, finalSize.Height - this.StrokeThickness - halfStroke));
            return base.ArrangeOverride(finalSize);
        }

        #endregion
        
        #region Private Methods

        private void GetGeometry(StreamGeometryContext context, PointCollection points) {
            // The figure is open, but the last LineTo returns to points[0]. The loop also repeats
            // points[0], so the first segment has zero length. The setter guarantees at least 3
            // points.
            context.BeginFigure(points[0], true, false);
            foreach (var p in points) {
                context.LineTo(p, true, true);
            }
            context.LineTo(points[0], true, true);
        }
        #endregion

        #region Properties
        public RzKeyInfo KeyInfo { get; set; }

        public PointCollection Points
        {
            get
            {
                return this._Points;
            }
            set
            {
                // Null or fewer than 3 points keeps the previous _Points and falls back to the
                // rectangle.
                if (value == null || value.Count < 3)
                {
                    this._Geometry = null;
                }
                else
                {
                    this._Points = value;
                    this._Geometry = new StreamGeometry();
                    this._Geometry.FillRule = FillRule.EvenOdd;
                    using (var streamGeometryContext = this._Geometry.Open())
                    {
                        this.GetGeometry(streamGeometryContext, this._Points);
                    }
                    // The next arrange pass overwrites _Rect with the layout size.
                    this._Rect = this._Geometry.GetRenderBounds(new Pen(this.Stroke, 0.0));
                    // Frozen geometry cannot change; a new Points value builds a new geometry.
                    this._Geometry.Freeze();                    
                }
            }
        }

        public bool IsPolygon
        {
            get
            {
                return this._Geometry != null;
            }
        }

        public bool IsShowingIndicator
        {
            get
            {
                return this._IsShowingIndicator;
            }
            set
            {
                this._IsShowingIndicator = value;
                this.InvalidateVisual();
            }
        }
        
        private void SetToNonStaticFill()
        {
            SolidColorBrush solidColorBrush = new SolidColorBrush();
            solidColorBrush.Color = Color.FromArgb((byte)100, (byte)0, (byte)255, (byte)0);
            this.Fill = solidColorBrush;
        }

        /// <summary>
        /// Setting this does not invalidate the visual; it takes effect on the next render.
        /// </summary>
        public bool IsEffectEnabled { get; set; }

        #region Render Method
        protected override void OnRender(DrawingContext drawingContext)
        {
            System.Windows.Media.Geometry definingGeometry = null;
            if (this._Geometry != null)
                definingGeometry = this._Geometry;
            else {
                RectangleGeometry result = new RectangleGeometry(new System.Windows.Rect(0.0, 0.0, this._Rect.Width + this.StrokeThickness, this._Rect.Height + this.StrokeThickness), 1.668, 1.668);
                result.Freeze();
                definingGeometry = result;
            }
            // A Transparent fill, unlike null, keeps the whole area hit-testable even when no
            // effect is drawn.
            drawingContext.DrawGeometry(Brushes.Transparent, (Pen)null, definingGeometry);

            if (this.IsEffectEnabled) {
                if (IsShowingIndicator)
                {
                    SolidColorBrush brush = new SolidColorBrush();
                    brush.Color = _IndicatorFill;
                    drawingContext.DrawGeometry(brush, (Pen)null, definingGeometry);

                    // Right triangle in the bottom-right corner with legs of 6 plus stroke. With
                    // W=H=38.5 and stroke 1, its corners are (39.5,32.5), (39.5,39.5) and
                    // (32.5,39.5).
                    Point point = new Point(this._Rect.Width + StrokeThickness, this._Rect.Height - trianglesegementlength);
                    LineSegment[] lineSegmentArray = new LineSegment[] {
                         new LineSegment(new Point(this._Rect.Width + this.StrokeThickness, this._Rect.Height + this.StrokeThickness), false),
                         new LineSegment(new Point(this._Rect.Width - RzShape.trianglesegementlength, this._Rect.Height + this.StrokeThickness), false)};

                    PathFigure pathFigure = new PathFigure(point, lineSegmentArray, true);
                    PathGeometry pathGeometry = new PathGeometry(new PathFigure[1]
                    {
                        pathFigure
                    });
                    pathGeometry.Freeze();
                    drawingContext.DrawGeometry(_IndicatorTriangleBrush, (Pen)null, pathGeometry);
                }
                else
                {
                    // Fill is what ApplyColorToSelectedKeyItems sets.
                    drawingContext.DrawGeometry(this.Fill, (Pen)null, definingGeometry);
                }
            }

            if (this._IsSelected) {
                // KeyInfo must be set before a shape is selected; the constructor leaves it null.
                // These two IDs replace the outline with fixed paths, and all others outline the
                // body geometry.
                switch (KeyInfo.MappingID)
                {
                    case "LEFTIO":
                        definingGeometry = System.Windows.Media.Geometry.Parse("M11.333,66.612L0.5,66.612 0.5,0.5 11.399,0.5");
                        break;

                    case "RIGHTIO":
                        definingGeometry = System.Windows.Media.Geometry.Parse("M4.707,66.612L15.606,66.612 15.606,0.5 4.707,0.5");
                        break;
                }
                drawingContext.DrawGeometry((Brush)null, RzShape._SelectedPen, definingGeometry);
            }
        }
        #endregion

        public bool IsSelected
        {
            get
            {
                return this._IsSelected;
            }
            set
            {
                this._IsSelected = value;
                // Plain fields do not trigger rendering, so InvalidateVisual is needed for the
                // change to show.
                this.InvalidateVisual();
            }
        }

        public bool bAllowSelect {
            get {
                return this._bAllowSelect;
            }
            set {
                this._bAllowSelect = value;
            }
        }

        public Rectangle IndicatorPoint
        {
            get
            {
                // Created once, on first access, as a hidden 1x1 rectangle.
                if (this.indicatorPoint == null)
                {
                    this.indicatorPoint = new Rectangle();
                    indicatorPoint.Width = 1;
                    indicatorPoint.Height = 1;
                    indicatorPoint.Visibility = System.Windows.Visibility.Hidden;
                }
                return this.indicatorPoint;
            }
        }

        public System.Windows.Point TranslatedLocation
        {
            get
            {
                return this._TranslatedLocation;
            }
            set
            {
                this._TranslatedLocation = value;
            }
        }
        #endregion
    }
}
