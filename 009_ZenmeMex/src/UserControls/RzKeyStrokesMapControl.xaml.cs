/*
 * Draws a keystroke heat map over a device picture on canvasMain. UpdateView is the entry point:
 * it stores the descriptor and stats and loads the background bitmap. FilterStats then keeps the
 * key and DKM entries with positive counts and feeds their values to the ColorDistribution.
 * ProcessStats looks up each entry's shape in the layout parser and draws a colored rectangle or
 * polygon for it. UpdateColors redraws from the lists kept by the last FilterStats with a new
 * color and threshold, without rebuilding the distribution. _dd, _st and the filtered lists are
 * shared state, so UpdateView must run before UpdateColors or DisplayImageFailedToLoad.
 */
namespace ZenmeMex.UserControls
{
    using Microsoft.Win32;
    using Ixtelin.DataTracking;
    using Ixtelin.DataTracking.Common.Stats;
    using Ixtelin.DataTracking.FrontEnd;
    using Ixtelin.DataTracking.Logs;
    using Ixtelin.Wpf.Localization;
    using Ixtelin.Sharing.UI.Wpf;
    using ZenmeMex;
    using Ixtelin.DataTracking.Common;
    using Ixtelin.Stats.IPCManager;
    using ZenmeMex.UserControls;
    using ZenmeMex.Views;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;
    using System.Xml.Linq;
    using UserControls;
    using Views;
    using Key = Ixtelin.DataTracking.Common.Stats.Key;

    /// <summary>
    /// Interaction logic for RzKeyStrokesMapControl.xaml
    /// </summary>
    public partial class RzKeyStrokesMapControl : UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Device being shown. UpdateView or UpdateBackgroundOnly sets it, and the layout, bitmap
        /// and blank-image steps read it.
        /// </summary>
        private DeviceDescriptor _dd;
        private StatsData _st;
        private ColorDistribution _colordistribution;

        /// <summary>
        /// Visibility threshold. Entries whose distribution frequency falls below it are not drawn,
        /// and it is the zero point of the opacity ramp.
        /// </summary>
        private double _frequency;

        public double Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        /// <summary>
        /// Chooses the display unit in ComputeKeyDistance.
        /// </summary>
        private bool _isMetric;

        /// <summary>
        /// Values of every kept key entry, then every kept DKM entry, handed to the
        /// ColorDistribution; when it is empty, ProcessStats draws nothing.
        /// </summary>
        private List<int> _ValueList = new List<int>();
        /// <summary>
        /// Entries kept by FilterStats. Every ProcessStats call reuses them until the next
        /// FilterStats.
        /// </summary>
        private List<Key> keyList = new List<Key>();
        private List<DKM> DKMList = new List<DKM>();

        public RzKeyStrokesMapControl()
        {
            this.InitializeComponent();
            this._colordistribution = new ColorDistribution();
        }

        /// <summary>
        /// Rebuilds the three lists from _st, dropping entries whose count is zero or negative,
        /// then resets the distribution from the combined values. Keys with counts 0, 5 and 12 plus
        /// a DKM with 3 give _ValueList 5, 12, 3. It returns true whatever the input, and _st must
        /// be set.
        /// </summary>
        bool FilterStats()
        {
            _ValueList.Clear();
            keyList.Clear();
            DKMList.Clear();

            foreach (Key k in _st.KeyList)
            {
                if (k.Value > 0)
                {
                    _ValueList.Add(k.Value);
                    keyList.Add(k);
                }
            }

            foreach (DKM dk in _st.DKMList)
            {
                if (dk.Value > 0)
                {
                    _ValueList.Add(dk.Value);
                    DKMList.Add(dk);
                }
            }
            

            _colordistribution.SetDistribution(_ValueList);

            return true;
        }

        /// <summary>
        /// Returns false with nothing drawn when no entry had a positive count or the layout cannot
        /// be loaded. Entries the layout has no location for are skipped without notice. Shapes are
        /// appended to canvasMain, so callers clear it first to avoid stacking old shapes.
        /// </summary>
        bool ProcessStats()
        {
            if (_ValueList.Count == 0)
            {
                return false;
            }

            if (!LoadLayoutParser(this._dd))
            {
                return false;
            }

            foreach (Key key in keyList)
            {
                keyProperties comlocprop = new keyProperties();
                if (this._dd.KeyboardLayoutData != null && this._dd.KeyboardLayoutData.GetKeyLocation(key, ref comlocprop))
                {
                    ColorThisKey(key.Value, comlocprop);
                }
            }

            foreach (DKM dk in DKMList)
            {
                keyProperties prop = new keyProperties();
                if (this._dd.KeyboardLayoutData != null && this._dd.KeyboardLayoutData.GetDKMLocation(dk, ref prop))
                {
                    ColorThisKey(dk.Value, prop);
                }
            }

            // Forces a layout pass so the new shapes and hover boxes are measured right away.
            canvasMain.UpdateLayout();

            return true;
        }

        /// <summary>
        /// All drawing goes through the gradient-style method, so changing the look of the map
        /// means changing this call.
        /// </summary>
        void ColorThisKey(int Value, keyProperties kp)
        {
            ColorWithSolidBrushGradientStyle(Value, kp);
        }

        /// <summary>
        /// Fills the key with a radial gradient from the inner color at the center to the outer
        /// color, at an offset and opacity the distribution derives from the count, blurred by 8
        /// pixels. It applies no frequency threshold.
        /// </summary>
        void ColorWithGradientBrush(int Value, keyProperties kp)
        {
            RadialGradientBrush b = new RadialGradientBrush();

            b.GradientOrigin = new System.Windows.Point(0.5, 0.5);
            b.Center = new System.Windows.Point(0.5, 0.5);

            b.RadiusX = 1;
            b.RadiusY = 1;

            b.GradientStops.Add(new GradientStop(_colordistribution._InnerColor, 0));

            ColorInfo c = this._colordistribution.GetGradientStopOffset(Value);

            b.GradientStops.Add(new GradientStop(_colordistribution._OuterColor, c.colorOffset));
            b.Opacity = c.colorOpacity;

            BlurEffect e = new BlurEffect();
            e.Radius = 8;

            

            // An empty point list means a plain rectangular key. Otherwise the key outline is a
            // polygon placed at the rectangle's top-left.
            if (kp.PointsList.Count == 0)
            {

                System.Windows.Shapes.Rectangle r = new System.Windows.Shapes.Rectangle();

                r.Width = kp.Rct.Width;
                r.Height = kp.Rct.Height;
                r.Fill = b;
                r.Effect = e;

                r.RadiusX = 5;
                r.RadiusY = 5;

                canvasMain.Children.Add(r);
                Canvas.SetLeft(r, kp.Rct.Left);
                Canvas.SetTop(r, kp.Rct.Top);

            }
            else
            {
                System.Windows.Shapes.Polygon p = new System.Windows.Shapes.Polygon();
                p.Fill = b;
                p.HorizontalAlignment = HorizontalAlignment.Left;
                p.VerticalAlignment = VerticalAlignment.Center;
                p.Effect = e;

                PointCollection myPointCollection = new PointCollection();
                foreach (System.Drawing.Point pt in kp.PointsList)
                {
                    myPointCollection.Add(new System.Windows.Point(pt.X, pt.Y));
                }

                p.Points = myPointCollection;

                canvasMain.Children.Add(p);
                Canvas.SetLeft(p, kp.Rct.Left);
                Canvas.SetTop(p, kp.Rct.Top);
            }
            
        }

        /// <summary>
        /// Solid fill in the color the distribution assigns to the count, skipped below the
        /// threshold. Only the polygon branch gets the blur effect.
        /// </summary>
        void ColorWithSolidBrush(int Value, keyProperties kp)
        {
            SpecificColor sc = _colordistribution.GetColorByDistribution(Value);

            if (sc.colorFrequency < _frequency)
            {
                return;
            }

            // adjust alpha to reduce prominence in key values of less than 20%
            double adjustIfBelow = 0.2;
            double colorOpacity = 0.5;
            // extra is never negative here because of the early return. Example: threshold 0.3 and
            // colorFrequency 0.4 give extra 0.1, so opacity = 0.1 * 0.5 / 0.2 = 0.25. From an
            // extra of 0.2 upward it stays at 0.5.
            double extra = sc.colorFrequency - _frequency;
            if (extra < adjustIfBelow)
            {
                colorOpacity = (extra * colorOpacity) / adjustIfBelow;
            }

            SolidColorBrush b = new SolidColorBrush(sc.color);
            b.Opacity = colorOpacity;

            BlurEffect e = new BlurEffect();
            e.Radius = 8;

            if (kp.PointsList.Count == 0)
            {

                System.Windows.Shapes.Rectangle r = new System.Windows.Shapes.Rectangle();

                r.Width = kp.Rct.Width;
                r.Height = kp.Rct.Height;
                r.Fill = b;

                canvasMain.Children.Add(r);
                Canvas.SetLeft(r, kp.Rct.Left);
                Canvas.SetTop(r, kp.Rct.Top);

            }
            else
            {
                System.Windows.Shapes.Polygon p = new System.Windows.Shapes.Polygon();
                p.Fill = b;
                p.HorizontalAlignment = HorizontalAlignment.Left;
                p.VerticalAlignment = VerticalAlignment.Center;
                p.Effect = e;

                PointCollection myPointCollection = new PointCollection();
                foreach (System.Drawing.Point pt in kp.PointsList)
                {
                    myPointCollection.Add(new System.Windows.Point(pt.X, pt.Y));
                }

                p.Points = myPointCollection;

                canvasMain.Children.Add(p);
                Canvas.SetLeft(p, kp.Rct.Left);
                Canvas.SetTop(p, kp.Rct.Top);
            }

        }

        /// <summary>
        /// Draws one entry as a blurred shape in its distribution color, plus a hidden hover box
        /// showing the count that the shape's mouse handlers show and hide. Entries below the
        /// threshold get neither.
        /// </summary>
        void ColorWithSolidBrushGradientStyle(int Value, keyProperties kp)
        {
            SpecificColor sc = _colordistribution.GetColorByDistribution(Value);

            if (sc.colorFrequency < _frequency)
            {
                return;
            }
            
            double colorOpacity = RzUiHelper.colorOpacity;
            Color c = sc.color;
            // The last color band keeps the full RzUiHelper.colorOpacity. Other bands fade in
            // linearly across the first rangePerColor above the threshold. Example: with
            // rangePerColor 0.25, threshold 0.1 and colorFrequency 0.2, opacity is 0.1 / 0.25 =
            // 40% of the full value.
            if (sc.color == RzUiHelper.LastColor)
                colorOpacity = RzUiHelper.colorOpacity;
            else
            {
                var width = RzUiHelper.rangePerColor;
                var percentage = sc.colorFrequency - _frequency;
                if (percentage < width)
                {
                    colorOpacity = percentage * colorOpacity / width;
                }
            }

            RadialGradientBrush b = new RadialGradientBrush();

            b.GradientOrigin = new System.Windows.Point(0.5, 0.5);
            b.Center = new System.Windows.Point(0.5, 0.5);

            b.RadiusX = 1;
            b.RadiusY = 1;

            // Both stops use the same color, so the brush reads as a flat fill. The 0.8 offset and
            // the computed opacity pass through a ColorInfo only to be read back.
            b.GradientStops.Add(new GradientStop(c, 0));

            ColorInfo ci = new ColorInfo(0.8, colorOpacity);

            b.GradientStops.Add(new GradientStop(c, ci.colorOffset));
            b.Opacity = ci.colorOpacity;

            BlurEffect e = new BlurEffect();
            e.Radius = 3;
            if (kp.PointsList.Count == 0)
            {

                System.Windows.Shapes.Rectangle r = new System.Windows.Shapes.Rectangle();

                r.Width = kp.Rct.Width;
                r.Height = kp.Rct.Height;
                r.Fill = b;
                r.Effect = e;

                r.RadiusX = 5;
                r.RadiusY = 5;

                // The localized PRESSED_text is a format string, and its placeholder receives the
                // raw count.
                string hoverText = String.Format(LocalizationManager.ResourceManager.GetString("PRESSED_text"), Value);
                RzKeystrokesHoverControl control = new RzKeystrokesHoverControl();
                control.HoverText = hoverText;
                control.Visibility = Visibility.Hidden;
                // The hover box is added before the shape, so the shape comes later in the child
                // order and draws above it where they overlap.
                canvasMain.Children.Add(control);

                // Centers the box over the key and lifts it so its bottom overlaps the key top by
                // 8 pixels. With Rct.Left 100, Rct.Width 40 and statsbox.Width 60, Left = 100 + 20
                // - 30 = 90.
                Canvas.SetLeft(control, kp.Rct.Left + kp.Rct.Width / 2 - control.statsbox.Width / 2);
                Canvas.SetTop(control, kp.Rct.Top - (control.statsbox.Height - 8));

                // Each lambda captures its own hover box, so every key toggles only its own
                // bubble.
                r.MouseEnter += (s, e1) => image_MouseEnter(s, e1, control);
                r.MouseLeave += (s, e1) => image_MouseLeave(s, e1, control);

                canvasMain.Children.Add(r);
                Canvas.SetLeft(r, kp.Rct.Left);
                Canvas.SetTop(r, kp.Rct.Top);

            }
            else
            {
                System.Windows.Shapes.Polygon p = new System.Windows.Shapes.Polygon();
                p.Fill = b;
                p.HorizontalAlignment = HorizontalAlignment.Left;
                p.VerticalAlignment = VerticalAlignment.Center;
                p.Effect = e;

                // Topmost point of the key, used to place the hover bubble
                System.Windows.Point topMostPoint = new System.Windows.Point();

                PointCollection myPointCollection = new PointCollection();
                // A point at zero means none has been seen yet. Among the rest the smallest Y
                // wins, and ties keep the earlier point.
                foreach (System.Drawing.Point pt in kp.PointsList)
                {
                    if (topMostPoint.X == 0 && topMostPoint.Y == 0)//For first one
                    {
                        topMostPoint.X = pt.X;
                        topMostPoint.Y = pt.Y;
                    }
                    else if (topMostPoint.Y > pt.Y)//Find the topper set of Coordinates
                    {
                        topMostPoint.X = pt.X;
                        topMostPoint.Y = pt.Y;
                    }

                    myPointCollection.Add(new System.Windows.Point(pt.X, pt.Y));
                }

                p.Points = myPointCollection;

                string hoverText = String.Format(LocalizationManager.ResourceManager.GetString("PRESSED_text"), Value);

                //For Adding Tooltip on Key Hover
                RzKeystrokesHoverControl control = new RzKeystrokesHoverControl();
                control.HoverText = hoverText;
                control.Visibility = Visibility.Hidden;
                canvasMain.Children.Add(control);

                // This branch sets no Canvas offset on the polygon, so its points act as canvas
                // coordinates. The box is centered at the topmost vertex X plus half the bounding
                // width and overlaps the key by 12 pixels.
                Canvas.SetLeft(control, topMostPoint.X + kp.Rct.Width / 2 - control.statsbox.Width / 2);
                Canvas.SetTop(control, topMostPoint.Y - (control.statsbox.Height - 12) );

                p.MouseEnter += (s, e1) => image_MouseEnter(s, e1, control);
                p.MouseLeave += (s, e1) => image_MouseLeave(s, e1, control);

                canvasMain.Children.Add(p);
            }

        }

        #region Visualization Base Implementation

        /// <summary>
        /// Removes the map and shows only the blank device picture. It does not reset _kbImage, so
        /// a later UpdateColors re-adds the old bitmap.
        /// </summary>
        public void DisplayBlankImage()
        {
            canvasMain.Children.Clear();

            imgBlankDevice.Visibility = System.Windows.Visibility.Visible;
            LoadingGrid.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// When the image file exists, all three overlay elements are hidden. Otherwise the blank
        /// picture for the current device type is chosen and the status decides the overlays:
        /// Failed shows the localized error over the blank picture, Succeeded hides everything, and
        /// Unknown shows the loading grid over it. It reads _dd, so a descriptor must already be
        /// stored.
        /// </summary>
        public void DisplayImageFailedToLoad(DeviceImageDetails imageDetails)
        {
            if (File.Exists(imageDetails.imgPath))
            {
                ImageFailedToLoad.Visibility = System.Windows.Visibility.Collapsed;
                LoadingGrid.Visibility = System.Windows.Visibility.Hidden;
                imgBlankDevice.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                LoadDeviceBlankImage(_dd.DeviceType);
                switch (imageDetails.imgStatus)
                {
                    case RzImageStatus.Failed:
                        ImageFailedToLoad.Visibility = System.Windows.Visibility.Visible;
                        ImageFailedToLoad.Text = LocalizationManager.ResourceManager.GetString("IMAGE_FAILED_TO_LOAD");
                        LoadingGrid.Visibility = System.Windows.Visibility.Hidden;
                        imgBlankDevice.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case RzImageStatus.Succeeded:
                        ImageFailedToLoad.Visibility = System.Windows.Visibility.Collapsed;
                        LoadingGrid.Visibility = System.Windows.Visibility.Hidden;
                        imgBlankDevice.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case RzImageStatus.Unknown:
                        ImageFailedToLoad.Visibility = System.Windows.Visibility.Collapsed;
                        LoadingGrid.Visibility = System.Windows.Visibility.Visible;
                        imgBlankDevice.Visibility = System.Windows.Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Caches the parsed layout on the descriptor, so later calls for the same descriptor
        /// return at once. A Failed or Unknown layout status returns false without touching the
        /// file system.
        /// </summary>
        private bool LoadLayoutParser(DeviceDescriptor dd)
        {
            if (dd.KeyboardLayoutData != null)
            {
                return true; // already set, no need to load again
            }
            if (dd.LayoutXMLPath.imgStatus == RzImageStatus.Failed || dd.LayoutXMLPath.imgStatus == RzImageStatus.Unknown)
            {
                return false; // file not available, no need to load
            }
            // SkinsDirectory wins when set, and a null or empty value falls back to HomeDirectory.
            // Path.Combine with one element returns that element unchanged.
            string skinsdirectory = (string.IsNullOrEmpty(dd.SkinsDirectory) ? dd.HomeDirectory : dd.SkinsDirectory);
            string skinPath = Path.Combine(new string[] { skinsdirectory });
            dd.KeyboardLayoutData = new LayoutParser();
            if (dd.KeyboardLayoutData.Load(skinPath, dd))
            {
                return true;
            }

            // Clearing the failed parser keeps the cache check above from treating it as loaded,
            // so the next call tries again.
            dd.KeyboardLayoutData = null;

            return false;
        }

        Image _kbImage = null;
        Image _kbImageChild = null;
        /// <summary>
        /// Sets the overlay elements for the image status. Then, when a path is set, it puts the
        /// device bitmap on the canvas and sizes the canvas to the bitmap's pixel width and height.
        /// An empty path yields true with no background, and any exception yields false.
        /// </summary>
        private bool LoadDefaultBitmap()
        {
            _kbImage = null;
            _kbImageChild = null;
            try
            {
                // To refresh the image in the MHM top 3 panel
                DisplayImageFailedToLoad(_dd.ImagePath);
                if (_dd.ImagePath.imgPath != null && _dd.ImagePath.imgPath.Length > 0)
                {
                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(_dd.ImagePath.imgPath);
                    // GetHbitmap creates a GDI bitmap handle that must be released by hand, so the
                    // finally block frees it with DeleteObject even when the conversion throws.
                    IntPtr hBitmap = bmp.GetHbitmap();
                    BitmapSource img;
                    try
                    {
                        img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
                    }
                    finally
                    {
                        RzUiHelper.DeleteObject(hBitmap);
                    }

                    _kbImage = new Image();
                    _kbImage.Source = img;

                    canvasMain.Children.Add(_kbImage);
                    canvasMain.Width = img.PixelWidth;
                    canvasMain.Height = img.PixelHeight;
                }

            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("LoadDefaultBitmap failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Full redraw: stores the inputs, picks the blank picture, clears the canvas and reloads
        /// the background, and only then rebuilds the stats lists and shapes. If the bitmap fails,
        /// nothing is drawn and the lists keep their previous contents.
        /// </summary>
        public void UpdateView(DeviceDescriptor dd, StatsData st, bool isMetric)
        {
            _dd = dd;
            _st = st;
            _isMetric = isMetric;

            LoadDeviceBlankImage(dd.DeviceType);
            canvasMain.Children.Clear();
            bool loadImageSuccessfull = LoadDefaultBitmap();
            if (loadImageSuccessfull)
            {
                FilterStats();

                ProcessStats();
            }
        }

        /// <summary>
        /// Load Blank images for Kb and Keypad
        /// </summary>
        public void LoadDeviceBlankImage(RzDeviceType dt)
        {
            switch (dt)
            {
                case RzDeviceType.Keypad:
                    imgBlankDevice.Source = imgBlankKeypad.Source;
                    break;
                default:
                    imgBlankDevice.Source = imgBlankKeyboard.Source;
                    break;
            }
        }

        /// <summary>
        /// Redraws with the lists from the last FilterStats. The distribution is not rebuilt, so
        /// only the threshold and colors change.
        /// </summary>
        public void UpdateColors(System.Windows.Media.Color inner, System.Windows.Media.Color outer, double frequency)
        {
            _frequency = frequency;
            
            _colordistribution._InnerColor = inner;
            // The outer color is the inner color with alpha 75 of 255, about 29% opaque.
            _colordistribution._OuterColor = System.Windows.Media.Color.FromArgb(75, inner.R, inner.G, inner.B);
            canvasMain.Children.Clear();
            if (_kbImage != null)
            {
                canvasMain.Children.Add(_kbImage);
            }
            ProcessStats();
        }

        /// <summary>
        /// Empties the canvas and forgets the background, so a later UpdateColors draws shapes with
        /// no bitmap under them.
        /// </summary>
        public void Clear()
        {
            canvasMain.Children.Clear();
            _kbImage = null;
            _kbImageChild = null;
            canvasMain.UpdateLayout();
        }

        /// <summary>
        /// Replaces only the background. No shapes are drawn, and the stats lists stay as they
        /// were.
        /// </summary>
        public void UpdateBackgroundOnly(DeviceDescriptor dd)
        {
            _dd = dd;
            canvasMain.Children.Clear();
            LoadDefaultBitmap();
        }

        private void image_MouseEnter(object sender, MouseEventArgs e, RzKeystrokesHoverControl tb)
        {
            tb.Visibility = System.Windows.Visibility.Visible;
            Console.WriteLine("image_MouseEnter");
        }

        private void image_MouseLeave(object sender, MouseEventArgs e, RzKeystrokesHoverControl tb)
        {
            tb.Visibility = System.Windows.Visibility.Hidden;
            Console.WriteLine("image_MouseLeave");
        }

        // Computes the distance travelled by a key for a number of presses
        private string ComputeKeyDistance(double keyDistancePerPress, int numOfPress)
        {
            // Each press is counted twice and the product is divided by 10. For example, 100
            // presses at 4 per press give 200 * 4 / 10 = 80, passed on as the string "80".
            double keyDist_meter = (numOfPress * 2) * keyDistancePerPress / 10;

            keyDist_meter = System.Math.Round(keyDist_meter, 2);

            string valueText, unitText;

            // The string round trip uses the current culture on both sides. If the converted value
            // does not parse, the result is "0" followed by the unit.
            RzUiHelper.ConvertCmToDisplayUnit(keyDist_meter.ToString(), out valueText, out unitText, _isMetric);
            if (double.TryParse(valueText, out keyDist_meter))
            {
                return System.Math.Round(keyDist_meter, 2).ToString() + unitText;
            }
            else
            {
                return "0" + unitText;
            }
        }
        #endregion

    }
}
