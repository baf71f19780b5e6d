namespace ZenmeMex
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Ixtelin.DataTracking.Common;
    using Ixtelin.DataTracking.Common.Stats;
    using Ixtelin.DataTracking.Common.Utils;
    using Ixtelin.DataTracking.FrontEnd;
    using Ixtelin.DataTracking.Logs;
    using ZenmeMex.UserControls;
    using System.Windows.Interop;

    /// <summary>
    /// Static helpers shared by all views for gradients, the one cached screenshot control, history
    /// selectors, image files and unit display. All state is static and process-wide.
    /// </summary>
    public static class RzUiHelper
    {
        public const string FillerTextValue = "Everything that can be counted does not necessarily count; \r\neverything that counts cannot necessarily be counted. \r\n- Albert Einstein";

        private const string _FilePathCheck1 = "for.gamers.by.gamers";
        private static string _BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        public static UIElement ReferenceElement = null;

        public static double SettingsViewTop = 209;
        public static double SettingsViewCollapsedWidth = 361;
        public static double SettingsViewExpandedWidth = 417;

        private static LinearGradientBrush _StandardFrequency;
        private static LinearGradientBrush _StandardGradient;
        private static LinearGradientBrush _FullSpectrumGradient;

        /// <summary>
        /// The heat map color offsets
        /// </summary>
        public static double[] HeatmapColorOffset = { 1.0, 0.8, 0.6, 0.4, 0.2, 0 };

        /// <summary>
        /// The heat map colors
        /// </summary>
        public static string[] HeatmapColors = { "#000D0E4C", "#CB004EFF", "#FF1DFFDC", "#CB27FF00", "#FFFFEB00", "#FFFF1700" };

        /// <summary>
        /// The Full Spectrum heat map color offsets
        /// </summary>
        public static double[] FullSpectrumOffsets = { 0, 0.05, 0.15, 0.18, 0.3, 0.45, 0.6, 0.75, 0.8, 0.95, 1 };

        /// <summary>
        /// The Full Spectrum heat map colors
        /// </summary>
        public static string[] FullSpectrumColors = {
                                                  "#FFFFFFFF",
                                                  "#FFC2C2C2",
                                                  "#FF000000",
                                                  "#FF3D2525",
                                                  "#FFFF1700",
                                                  "#FFFF00EE",
                                                  "#FF0000FF",
                                                  "#FF00FFFF",
                                                  "#FF00FF00",
                                                  "#FFFFFF00",
                                                  "#FFFFFF00"
                                              };

        /// <summary>
        /// The Range heat map color offsets
        /// </summary>
        public static double[] RangeColorOffset = { 0, 0.18, 0.22, 0.38, 0.42, 0.58, 0.62, 0.78, 0.82, 1 };

        /// <summary>
        /// The Range heat map colors
        /// </summary>
        public static string[] RangeColors = {
                                                  "#FF0000FF",   // BLUE
                                                  "#FF0080FF",  
                                                  "#FF00FFFF",   // CYAN
                                                  "#FF00FF80",
                                                  "#FF00FF00",   // GREEN
                                                  "#FF80FF00",
                                                  "#FFFFFF00",   // YELLOW
                                                  "#FFFFFF80",
                                                  "#FFFF8000", 
                                                  "#FFFF0000" // RED
                                              };

        public static double rangePerColor = 0.1;

        public static double colorOpacity = 0.3;

        /// <summary>
        /// The Keystrokes Multi-Color offsets
        /// </summary>
        public static double[] KeystrokesMultiColorOffset = { .1, .2, .3, .4, .5, .6, .7, .8, .9, 1.0 };

        /// <summary>
        /// The Keystrokes Multi-Color colors
        /// </summary>
        public static string[] KeystrokesMultiColors = {
                                                                "#FF1732F8",
                                                                "#FF3785F9",
                                                                "#FF59DBFB",
                                                                "#FF65FAC8",
                                                                "#FF64FA74",
                                                                "#FFB0FB2A",
                                                                "#FFF5FD2F",
                                                                "#FFF1B227",
                                                                "#FFE7601F",
                                                                "#FFE3231B"
                                                              };

        /// <summary>
        /// Static field initializers run in textual order, so this must stay below
        /// KeystrokesMultiColors or the array would still be null here.
        /// </summary>
        public static Color LastColor = (Color)ColorConverter.ConvertFromString(KeystrokesMultiColors[KeystrokesMultiColors.Count() - 1]);

        /// <summary>
        /// Runs after every static field initializer, including _ScreenShot further down, so the
        /// control already exists here. A bad color string in the range gradient, which has no
        /// try/catch, makes the type fail to initialize.
        /// </summary>
        static RzUiHelper()
        {
            _StandardFrequency = GenerateFrequencyGradient();
            _StandardGradient = GenerateRangeGradient();
            _FullSpectrumGradient = GenerateFullSpectrumGradient();

            // pre-measure the screenshot control so that it is fast afterwards
            Size size = new Size(RzScreenShotControl.ScreenShotWidth, RzScreenShotControl.ScreenShotHeight);
            // Measure and Arrange give the control the ActualWidth and ActualHeight that
            // RenderBitmap needs. A zero size makes it return null and nothing would be saved.
            _ScreenShot.Measure(size);
            _ScreenShot.Arrange(new Rect(size));
        }

        /// <summary>
        /// Adds one stop per RangeColorOffset entry, so RangeColors must have at least as many
        /// entries.
        /// </summary>
        public static LinearGradientBrush GenerateRangeGradient()
        {
            LinearGradientBrush brush = new LinearGradientBrush();
            for (int i = 0; i < RangeColorOffset.Count(); i++)
            {
                brush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(RangeColors[i]),
                                                        RangeColorOffset[i]));
            }

            return brush;
        }

        public static void AdjustExpandedSizeMargins(double dpix, double dpiy)
        {
            // Both values are recomputed from 209 and 361 on every call, so repeated calls do not
            // add up. Only DPI above 96 moves them, by one unit. The expanded width is never
            // changed.
            SettingsViewTop = 209 + ((dpiy > 96) ? 1 : 0);
            SettingsViewCollapsedWidth = 361 - ((dpix > 96) ? 1 : 0);
        }

        #region Heat Map

        public static LinearGradientBrush GenerateFrequencyGradient()
        {
            LinearGradientBrush brush = new LinearGradientBrush();
            // The loop stops before index 0, so stops are added at offsets 0, 0.2, 0.4, 0.6 and
            // 0.8, and the gradient ends at 0.8.
            for (int i = HeatmapColorOffset.Count() - 1; i > 0; i--)
            {
                // A color string that fails to parse is logged and its stop is dropped, while the
                // other stops are still added.
                try
                {
                    brush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(HeatmapColors[i]),
                                                            HeatmapColorOffset[i]));
                }
                catch (Exception)
                {
                    ZallaRio.WriteLine("GenerateFrequencyGradient failed");
                }
            }

            return brush;
        }

        public static LinearGradientBrush GenerateFullSpectrumGradient()
        {
            LinearGradientBrush brush = new LinearGradientBrush();
            // All eleven stops are added, from offset 1 down to 0. The last two share a color, so
            // anything from 0.95 up comes out as #FFFFFF00.
            for (int i = FullSpectrumOffsets.Count() - 1; i >= 0; i--)
            {
                try
                {
                    brush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(FullSpectrumColors[i]),
                                                            FullSpectrumOffsets[i]));
                }
                catch (Exception)
                {
                    ZallaRio.WriteLine("GenerateFullSpectrumGradient failed");
                }
            }

            return brush;
        }

        /// <summary>
        /// Interpolates linearly between the nearest stop below and the nearest stop above the
        /// offset. Both start at the lowest and highest stop, so the order of the collection does
        /// not matter. The work is done on the ScRGB (linear) channels, not the sRGB bytes. For the
        /// range gradient at offset 0.2, the lower stop is 0.18 and the upper is 0.22, so (0.2 -
        /// 0.18) / 0.04 = 0.5 of the way. An empty collection makes Min and First throw.
        /// </summary>
        private static Color GetGradientColorAtOffset(GradientStopCollection gsc, double offset)
        {
            GradientStop lowerGsc, higherGsc;
            lowerGsc = gsc.Where(w => w.Offset == gsc.Min(m => m.Offset)).First();
            higherGsc = gsc.Where(w => w.Offset == gsc.Max(m => m.Offset)).First();
            foreach (GradientStop gs in gsc)
            {
                if (gs.Offset < offset)
                {
                    if (gs.Offset > lowerGsc.Offset)
                        lowerGsc = gs;
                    continue;
                }
                if (gs.Offset > offset)
                {
                    if (gs.Offset < higherGsc.Offset)
                        higherGsc = gs;
                    continue;
                }
            }

            return new Color
            {
                ScA = (float)((offset - lowerGsc.Offset) * (higherGsc.Color.ScA - lowerGsc.Color.ScA) /
                              (higherGsc.Offset - lowerGsc.Offset) + lowerGsc.Color.ScA),
                ScR = (float)((offset - lowerGsc.Offset) * (higherGsc.Color.ScR - lowerGsc.Color.ScR) /
                              (higherGsc.Offset - lowerGsc.Offset) + lowerGsc.Color.ScR),
                ScG = (float)((offset - lowerGsc.Offset) * (higherGsc.Color.ScG - lowerGsc.Color.ScG) /
                              (higherGsc.Offset - lowerGsc.Offset) + lowerGsc.Color.ScG),
                ScB = (float)((offset - lowerGsc.Offset) * (higherGsc.Color.ScB - lowerGsc.Color.ScB) /
                              (higherGsc.Offset - lowerGsc.Offset) + lowerGsc.Color.ScB)
            };
        }

        public static Color GetGradientColorAtOffset(double offset)
        {
            // _StandardGradient holds the gradient built from RangeColorOffset and RangeColors.
            return RzUiHelper.GetGradientColorAtOffset(_StandardGradient.GradientStops, offset);
        }

        public static Color GetFrequencyColorAtOffset(double offset)
        {
            return RzUiHelper.GetGradientColorAtOffset(_StandardFrequency.GradientStops, offset);
        }

        public static Color GetFullSpectrumColorAtOffset(double offset)
        {
            return RzUiHelper.GetGradientColorAtOffset(_FullSpectrumGradient.GradientStops, offset);
        }

        #endregion

        #region Image Save Support
        /// <summary>
        /// Saves the screenshot of the content as an image with the given filepath.
        /// </summary>
        /// <param name="element">The element to take a screenshot from.</param>
        /// <param name="filepath">The files path.</param>
        public static void SaveAsImage(FrameworkElement element, string filepath)
        {
            // With a null element or a blank path nothing is written and nothing is logged.
            if (element == null || String.IsNullOrWhiteSpace(filepath)) { return; }
            RenderTargetBitmap rtb = RenderBitmap(element);

            // RenderBitmap returns null for an element with no size, in which case no file is
            // created.
            if (rtb == null) { return; }

            try
            {
                string dirpath = Path.GetDirectoryName(filepath);
                if (!Directory.Exists(dirpath))
                {
                    Directory.CreateDirectory(dirpath);
                }
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                // File.Create overwrites an existing file. Any failure to create the folder,
                // encode or write is logged and swallowed, and the caller is not told.
                using (var fileStream = File.Create(filepath))
                {
                    encoder.Save(fileStream);
                }
            }
            catch (Exception)
            {
                ZallaRio.WriteLine("SaveAsImage failed:" + filepath);
            }
        }

        public static void SaveAsImage(BitmapImage bmp, string filepath)
        {
            if (bmp == null || String.IsNullOrWhiteSpace(filepath)) { return; }

            try
            {
                string dirpath = Path.GetDirectoryName(filepath);
                if (!Directory.Exists(dirpath))
                {
                    Directory.CreateDirectory(dirpath);
                }
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                using (var fileStream = File.Create(filepath))
                {
                    encoder.Save(fileStream);
                }
            }
            catch (Exception)
            {
                ZallaRio.WriteLine("SaveAsImage failed:" + filepath);
            }
        }

        /// <summary>
        /// The bitmap has the size of rct, and the element is scaled by ratio and centered in it.
        /// For example, a 400x300 element at ratio 0.5 in a 0,0,800,600 rect is drawn 200x150 at x
        /// = 300, y = 225. A non-zero rct.Left or Top moves it further right or down inside the
        /// bitmap.
        /// </summary>
        public static RenderTargetBitmap RenderBitmapWithDimensions(FrameworkElement element, Rect rct, double ratio)
        {
            if (element == null) { return null; }

            if (element.ActualWidth == 0 || element.ActualHeight == 0) { return null; }

            // If ratio is negative or 0, default to 1
            if (ratio <= 0)
            {
                ratio = 1;
            }

            // Casting truncates, so 150.9 becomes 150.
            int targetWidth = (int)(element.ActualWidth * ratio);
            int targetHeight = (int)(element.ActualHeight * ratio);

            double yPos = (rct.Height - targetHeight) / 2;
            double xPos = (rct.Width - targetWidth) / 2;

            // At 96 dpi one pixel equals one device-independent unit, so the bitmap size in pixels
            // matches the layout size whatever the screen DPI.
            var dpi = 96d;
            var pixelFormat = PixelFormats.Default;
            var visual = new DrawingVisual();

            // The VisualBrush draws the element as it is currently laid out, so it must have been
            // measured and arranged.
            var brush = new VisualBrush(element);
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(brush, null, new Rect(xPos + rct.Left, yPos + rct.Top, targetWidth, targetHeight));
            }

            var bitmap = new RenderTargetBitmap((int)rct.Width, (int)rct.Height, dpi, dpi, pixelFormat);
            bitmap.Render(visual);

            return bitmap;
        }

        public static RenderTargetBitmap RenderBitmap(FrameworkElement element)
        {
            if (element == null) { return null; }
            
            double xPos = 0;
            double yPos = 0;
            // Truncation clips fractions, so an element smaller than one unit in either direction
            // ends up at 0 and yields null.
            int targetWidth = (int)element.ActualWidth;
            int targetHeight = (int)element.ActualHeight;

            if (targetWidth == 0 || targetHeight == 0) { return null; }

            var dpi = 96d;
            var pixelFormat = PixelFormats.Default;
            var visual = new DrawingVisual();

            var brush = new VisualBrush(element);
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(brush, null, new Rect(xPos, yPos, targetWidth, targetHeight));
            }

            var bitmap = new RenderTargetBitmap(targetWidth, targetHeight, dpi, dpi, pixelFormat);
            bitmap.Render(visual);

            return bitmap;
        }

        /// <summary>
        /// One shared control serves every screenshot. The Update methods overwrite its fields, and
        /// SaveScreenshotCache renders whatever was set last.
        /// </summary>
        static RzScreenShotControl _ScreenShot = new RzScreenShotControl();
        static string _UserNickName = "";//user nickname

        public static void UpdateScreenShotCache(FrameworkElement source, string gametitle, string devicetype, string devicename)
        {
            _ScreenShot.RzImage = null;

            // A source with no size renders to null, so the cache shows no image instead of the
            // previous screenshot.
            RenderTargetBitmap rtb = RzUiHelper.RenderBitmap(source);
            _ScreenShot.RzImage = rtb;
            _ScreenShot.RzGameTitle = gametitle;
            _ScreenShot.RzDeviceType = devicetype;
            _ScreenShot.RzDeviceName = devicename;
            // An empty nickname leaves the earlier RzUserName in place. The nickname is only
            // loaded by UpdateUserNickName.
            if (!string.IsNullOrEmpty(_UserNickName))
            {
                _ScreenShot.RzUserName = _UserNickName;
            }
        }
        /// <summary>
        /// update user nickname
        /// </summary>
        public static void UpdateUserNickName()
        {
            _UserNickName = Ixtelin.DataTracking.Common.AnalyticsSettings.GetCurrentUserNickName();
        }

       public static void UpdateScreenShotCacheWithDimensions(FrameworkElement source, string gametitle, string devicetype, string devicename, Rect rct, double ratio)
        {
            _ScreenShot.RzImage = null;

            RenderTargetBitmap rtb = RzUiHelper.RenderBitmapWithDimensions(source, rct, ratio);
            _ScreenShot.RzImage = rtb;
            _ScreenShot.RzGameTitle = gametitle;
            _ScreenShot.RzDeviceType = devicetype;
            _ScreenShot.RzDeviceName = devicename;
            if (!string.IsNullOrEmpty(_UserNickName))
            {
                _ScreenShot.RzUserName = _UserNickName;
            }
        }

        public static void ShowConfidentialWatermark(bool show)
        {
            // UpdateLayout applies the visibility change before the control is next rendered,
            // since the control is not part of a shown window.
            _ScreenShot.ConfidentialGrid.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _ScreenShot.UpdateLayout();
        }

        public static void SaveScreenshotCache(string filepath)
        {
            // The comparison ignores case and the extension. The text grid is shown only when the
            // file name matches _FilePathCheck1 and is hidden again right after, so it appears in
            // that file only.
            if (String.Compare(Path.GetFileNameWithoutExtension(filepath), _FilePathCheck1, true) == 0)
            {
                _ScreenShot.ShowTextGrid(true);
            }

            RzUiHelper.SaveAsImage(_ScreenShot, filepath);
            // This runs even when saving failed, because SaveAsImage catches its own errors.
            _ScreenShot.ShowTextGrid(false);
        }

        #endregion

        /// <summary>
        /// The parent is made visible first, but only when it is a FrameworkElement.
        /// </summary>
        public static void ShowSelfWithParent(this FrameworkElement control)
        {
            FrameworkElement parent = control.Parent as FrameworkElement;
            if (parent != null && parent.Visibility != Visibility.Visible)
            {
                parent.Visibility = Visibility.Visible;
            }
            control.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The parent is set to Hidden, which keeps its layout space, and only if it was Visible.
        /// This also hides every sibling in that parent.
        /// </summary>
        public static void HideSelfWithParent(this FrameworkElement control)
        {
            control.Visibility = Visibility.Collapsed;
            FrameworkElement parent = control.Parent as FrameworkElement;
            if (parent != null && parent.Visibility == Visibility.Visible)
            {
                parent.Visibility = Visibility.Hidden;
            }
        }


        public static void AddStatsHistoryToBar(RzViewHeaderBarControl bar, bool isallgames)
        {
            if (bar == null) { return; }

            // The whole rebuild, including the initial selection, happens while DisableEventing is
            // true.
            bar.DisableEventing = true;

            bar.ClearPeriodSelector();
            
            if (isallgames)
            {
                foreach (HistoryTypes ht in StatisticsItem.SUPPORTEDHISTORY_ALLGAMES)
                {
                    bar.AddHistoryItem(RzConverter.ToString(ht), ht);
                }
            }
            else
            {
                foreach (HistoryTypes ht in StatisticsItem.SUPPORTEDHISTORY)
                {
                    bar.AddHistoryItem(RzConverter.ToString(ht), ht);
                }
            }

            // The first supported entry becomes the selection, so the list must not be empty or
            // the index throws.
            bar.RzSelectedHistory = isallgames ? StatisticsItem.SUPPORTEDHISTORY_ALLGAMES[0] : StatisticsItem.SUPPORTEDHISTORY[0];
            bar.DisableEventing = false;
        }

        public static void AddHeatmapHistoryToBar(RzViewHeaderBarControl bar, bool isallgames)
        {

            if (bar == null) { return; }

            bar.DisableEventing = true;

            bar.ClearPeriodSelector();
            
            if (isallgames)
            {
                foreach (HistoryTypes ht in MapDeviceBase<MapData>.SUPPORTEDHISTORY_ALLGAMES)
                {
                    bar.AddHistoryItem(RzConverter.ToString(ht), ht);
                }
            }
            else
            {
                foreach (HistoryTypes ht in MapDeviceBase<MapData>.SUPPORTEDHISTORY)
                {
                    bar.AddHistoryItem(RzConverter.ToString(ht), ht);
                }
            }

            // The first supported entry becomes the selection, so the list must not be empty.
            bar.RzSelectedHistory = isallgames ? MapDeviceBase<MapData>.SUPPORTEDHISTORY_ALLGAMES[0] : MapDeviceBase<MapData>.SUPPORTEDHISTORY[0];
            bar.DisableEventing = false;
        }

        public static void AddLastSessionHistoryToBar(RzViewHeaderBarControl bar)
        {

            if (bar == null) { return; }

            bar.DisableEventing = true;

            bar.ClearPeriodSelector();

            bar.AddHistoryItem(RzConverter.ToString(HistoryTypes.LastSession), HistoryTypes.LastSession);

            bar.RzSelectedHistory = HistoryTypes.LastSession;
            bar.DisableEventing = false;
        }

        /// <summary>
        /// A string that does not parse as an integer leaves the matching field unchanged.
        /// DeviceName always comes from HomeDirectory.
        /// </summary>
        public static void CopyDeviceData(ref StatsData ds, DeviceDescriptor dd)
        {
            int value;
            if (Int32.TryParse(dd.ID, out value))
            {
                ds.PID = value;
            }
            if (Int32.TryParse(dd.EditionID, out value))
            {
                ds.EditionID = value;
            }
            if (Int32.TryParse(dd.KeyboardLayout, out value))
            {
                ds.KeyboardLayout = value;
            }
            ds.DeviceName = dd.HomeDirectory;
        }
        public static StatsData GetActiveHistoryStatsData(GameStats stats, RzViewHeaderBarControl bar)
        {
            StatsData output = null;
            // Any selection not listed returns null.
            switch (bar.RzSelectedHistory)
            {
                case HistoryTypes.LastSession:
                    output = stats.Stats.StatsHistory[HistoryTypes.LastSession];
                    break;
                case HistoryTypes.Today:
                    output = stats.Stats.StatsHistory[HistoryTypes.Today];
                    break;
                case HistoryTypes.Yesterday:
                    output = stats.Stats.StatsHistory[HistoryTypes.Yesterday];
                    break;
                case HistoryTypes.ThisWeek:
                    output = stats.Stats.StatsHistory[HistoryTypes.ThisWeek];
                    break;
                case HistoryTypes.ThisMonth:
                    output = stats.Stats.StatsHistory[HistoryTypes.ThisMonth];
                    break;
                case HistoryTypes.ThisYear:
                    output = stats.Stats.StatsHistory[HistoryTypes.ThisYear];
                    break;
                case HistoryTypes.AllTime:
                    output = stats.Stats.StatsHistory[HistoryTypes.AllTime];
                    break;
                case HistoryTypes.Last3Months:
                    output = stats.Stats.StatsHistory[HistoryTypes.Last3Months];
                    break;
                case HistoryTypes.Last6Months:
                    output = stats.Stats.StatsHistory[HistoryTypes.Last6Months];
                    break;
            }
            return output;
        }

        public static BitmapImage LoadImage(string filepath)
        {
            BitmapImage rtnVal = null;
            if (!String.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                try
                {
                    var bi = new BitmapImage();
                    using (var fs = File.OpenRead(filepath))
                    {
                        bi.BeginInit();
                        // OnLoad decodes the whole image during EndInit, so the stream can be
                        // closed right after and the file is not left locked.
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.StreamSource = fs;
                        bi.EndInit();
                    }
                    rtnVal = bi;
                }
                catch (Exception ex)
                {
                    // A decode error is logged and returns null. A missing file or empty path also
                    // returns null, but without logging.
                    ZallaRio.WriteLine("ERROR: Could not load image: " + filepath + " : " + ex.Message);
                    rtnVal = null;
                }
            }

            return rtnVal;
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);

        public static BitmapSource LoadImageFromHBitmap(string filepath)
        {
            BitmapSource rtnVal = null;

            if (!String.IsNullOrEmpty(filepath) && File.Exists(filepath))
            {
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filepath))
                {
                    // GetHbitmap creates a GDI bitmap owned by the caller. The BitmapSource keeps
                    // its own copy, so the handle is deleted in finally even when the conversion
                    // throws. Unlike LoadImage, a file that cannot be decoded throws to the
                    // caller.
                    IntPtr hBitmap = bitmap.GetHbitmap();
                    try
                    {
                        rtnVal = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height));
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
            }


            return rtnVal;
        }

        public static string GetOriginalFileName(string imgFileName)
        {
            string orgName = "";

            if (!String.IsNullOrEmpty(imgFileName))
            {
                // For a file named pic.png in some folder, the result is that folder plus "pic" +
                // ORIGEXTENSION + ".png". A null or empty name returns an empty string.
                orgName = Path.Combine(Path.GetDirectoryName(imgFileName),  Path.GetFileNameWithoutExtension(imgFileName) + FileDefinitions.ORIGEXTENSION + Path.GetExtension(imgFileName));                
            }

            return orgName;
        }
        
        private static BitmapImage _SampleDataHeatmapImage = null;
        public static BitmapImage SampleDataHeatmapImage
        {
            get
            {
                // Loaded on first use. A missing file gives null, so it is tried again on each
                // access.
                if (_SampleDataHeatmapImage == null)
                {
                    string filepath = Path.Combine(_BaseDirectory, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.HEATMAPSFOLDERNAME, @"sampledata.png");
                    _SampleDataHeatmapImage = LoadImage(filepath);
                }

                return _SampleDataHeatmapImage;
            }
        }

        private static BitmapImage _SampleDataMouseMapImage = null;
        public static BitmapImage SampleDataMouseMapImage
        {
            get
            {
                if (_SampleDataMouseMapImage == null)
                {
                    string filepath = Path.Combine(_BaseDirectory, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.MOUSEMAPSFOLDERNAME, @"sampledata.png");
                    _SampleDataMouseMapImage = LoadImage(filepath);
                }

                return _SampleDataMouseMapImage;
            }
        }

        /// <summary>
        /// A value that does not parse gives "0" and an empty unit. Parsing and formatting follow
        /// the current culture. Metric: 250 cm becomes 2.5 meters, while 80 or exactly 100 cm stay
        /// as centimeters because the meter value must be above 1. Imperial: 50 cm is 19.69 in,
        /// which is 1.64 feet, while 20 cm stays as 7.87 inches.
        /// </summary>
        public static void ConvertCmToDisplayUnit(string cmAsString, out string convertedValueAsString, out string unit, bool isMetric)
        {
            unit = "";
            convertedValueAsString = "0";
            double convertCMToMeters = 0.01;
            double convertCMToInch = 0.393701;
            double convertInchToFeet = 0.0833333;
            double cmValue;

            if(Double.TryParse(cmAsString, out cmValue))
            {
                if (isMetric)
                {
                    double convertedValue;

                    convertedValue = cmValue * convertCMToMeters;
                   
                    if(convertedValue > 1.0f)
                    {
                        unit = " (" + Ixtelin.Wpf.Localization.LocalizationManager.ResourceManager.GetString("UNIT_METERS_text") + ")";
                        convertedValueAsString = Math.Round(convertedValue, 2).ToString();
                        return;
                    }

                    unit = " (" + Ixtelin.Wpf.Localization.LocalizationManager.ResourceManager.GetString("UNIT_CENTIMETERS_text") + ")";
                    convertedValueAsString = Math.Round(cmValue, 2).ToString();
                }
                else
                {
                    double inch;
                    double feet;

                    inch = cmValue * convertCMToInch;
                    feet = inch * convertInchToFeet;

                    if (feet > 1.0f)
                    {
                        unit = " (" + Ixtelin.Wpf.Localization.LocalizationManager.ResourceManager.GetString("UNIT_FEET_text") + ")";
                        convertedValueAsString = Math.Round(feet, 2).ToString();
                        return;
                    }

                    unit = " (" + Ixtelin.Wpf.Localization.LocalizationManager.ResourceManager.GetString("UNIT_INCHES_text") + ")";
                    convertedValueAsString = Math.Round(inch, 2).ToString();
                }
            }
        }
    }

    /// <summary>
    /// Folder paths under the program's base directory. Only the avatar folder is created. The
    /// setters change the paths for every caller.
    /// </summary>
    class GameInfoCache
    {
        private static string _IconCacheFolderPath;
        private static string _AvatarFolderPath;

        static GameInfoCache()
        {
           _AvatarFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.GAMEFOLDERNAME, FileDefinitions.AVATARFOLDERNAME);
           _IconCacheFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileDefinitions.RESOURCESFOLDERNAME, FileDefinitions.GAMEFOLDERNAME, FileDefinitions.ICONSFOLDERNAME);
           // CreateDirectory does nothing if the folder exists. If it throws, the type fails to
           // initialize and every later use of the class throws.
           Directory.CreateDirectory(_AvatarFolderPath);
        }

        ~GameInfoCache()
        {

        }


        public static string IconCacheFolderPath
        {
            get { return _IconCacheFolderPath; }
            set { _IconCacheFolderPath = value; }
        }
        public static string AvatarFolderPath
        {
            get { return _AvatarFolderPath; }
            set { _AvatarFolderPath = value; }
        }

        /// <summary>
        /// Any url containing "rzravatar" maps to ALLGAMESFILENAME. Otherwise the file name without
        /// its extension is used, so a url ending in abc.jpg gives abc.png in the avatar folder. A
        /// null url throws at Contains, and an empty name returns an empty string.
        /// </summary>
        public static string GetArtFilePath(string url)
        {
            string file = "";
            if (url.Contains("rzravatar"))
            {
                file = FileDefinitions.ALLGAMESFILENAME;
            }
            else
            {
                file = Path.GetFileNameWithoutExtension(url);
            }

            if (!String.IsNullOrEmpty(file))
            {
                file = Path.Combine(_AvatarFolderPath, file + @".png");
            }

            return file;
        }

        /// <summary>
        /// Uses the same naming as GetArtFilePath, but the folder comes from
        /// SafeFileName.GetCustomArtFolder().
        /// </summary>
        public static string GetCustomArtFilePath(string url)
        {
            string file = "";
            string customartfolder = "";
            if (url.Contains("rzravatar"))
            {
                file = FileDefinitions.ALLGAMESFILENAME;
            }
            else
            {
                file = Path.GetFileNameWithoutExtension(url);
            }

            if (!String.IsNullOrEmpty(file))
            {
                customartfolder = Path.Combine(SafeFileName.GetCustomArtFolder(), file + @".png");
            }

            return customartfolder;
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }
    }
}
