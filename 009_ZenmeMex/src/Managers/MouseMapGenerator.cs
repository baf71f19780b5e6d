/*
 * Renders recorded mouse positions into cached PNG images on a background task, either for one
 * data file through Generate or for many files merged into one image through GenerateAllGames.
 * Each run draws every point as a tiny dot onto a GDI+ bitmap that wraps a WPF WriteableBitmap's
 * back buffer. Points whose value reaches a threshold are collected and drawn as sized circles on
 * a second hover image, and both images are then scaled to a fixed size and saved side by side.
 * Progress reaches the UI thread through Dispatcher.Invoke and the OnProgress event. A final
 * report of 100 and the clearing of _ActiveTask mark the run as finished, and ReloadMap checks for
 * that before it starts again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Logs;
using Ixtelin.DataTracking.Common.Utils;

namespace ZenmeMex
{
    public class RzMouseMapGenerator : RzMapGeneratorBase<MapDataMouse>
    {
        /// <summary>
        /// Size of both saved PNGs; drawing happens at the LimitDefinitions map size, and
        /// ResizeImage scales the result to this size.
        /// </summary>
        private static int _ImageWidth = 752;
        private static int _ImageHeight = 423;

        /// <summary>
        /// Diameter of the ellipse drawn for each recorded point; with a default one-pixel pen,
        /// each point shows as a dot of about one pixel.
        /// </summary>
        private static float _DotDiameter = 0.5f;

        /// <summary>
        /// Points with a Value at or above this go into the hover list, so 119 gets only a dot
        /// while 120 gets a dot and hover shapes.
        /// </summary>
        private static int _MinimumHoverValue = 120;
        /// <summary>
        /// Used in DrawHoverPoints as Value * 15 / 1000, so a Value of 120 becomes 1.8 before the
        /// body and perimeter factors apply.
        /// </summary>
        private static float _HoverPollingRate = 15f;
        private static float _HoverPerSecond = 0.5f;//Size of hot location

        /// <summary>
        /// Growth of the outer ring per unit of that scaled value; at Value 120 the ring is 30 +
        /// 1.8 * 18 = 62.4 pixels across.
        /// </summary>
        private static float _PerimeterPerSecond = 18f;

        private static float _HoverSmallestBody = 10f;//Smallest hot location
        private static float _HoverLargestBody = 200f;//Largest hot location

        /// <summary>
        /// Ring diameter for a scaled value of zero.
        /// </summary>
        private static float _PerimeterSmallestBody = 30f;

        /// <summary>
        /// This event is triggered on progress and once when complete. Do not manipulate the map since this can be cent from UI thread.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public event GenerateMouseMapProgressDelegate OnProgress;

        /// <summary>
        /// Does nothing when _Map is null, leaving _Progress and _ActiveTask unchanged. Otherwise a
        /// fresh token source replaces the previous one and the work runs on a thread-pool task, so
        /// the call returns at once. _HasData is cleared first, so readers see no data until a run
        /// loads a map.
        /// </summary>
        public void Generate()
        {
            _HasData = false;

            if (_Map == null)
            {
                return;
            }
            _CancelTokenSource = new System.Threading.CancellationTokenSource();
            _CancelToken = _CancelTokenSource.Token;
            _ActiveTask = Task.Factory.StartNew(() =>
                {
                    this.GenerateMap(_Map, _CancelToken);
                }, _CancelToken);
        }

        #region Map Generation

        /// <summary>
        /// Must be called in background
        /// </summary>
        void GenerateMap(MapDataMouse sourcemap, System.Threading.CancellationToken canceltoken)
        {
            // A new MapDataMouse is loaded from the source's DataFilePath; the source object is
            // only read for its paths.
            MapDataMouse map = new MapDataMouse();

            map.DataFilePath = sourcemap.DataFilePath;
            _OutputPath = sourcemap.CachePath;
            //Generate a separate overlay image for hover
            _OutputHoverPath = System.IO.Path.ChangeExtension(_OutputPath, ".hover.png");

            // With no data file there is nothing to load. CloseProgress still reports 100 and
            // clears _ActiveTask, so ReloadMap can start a later run. This return sits outside the
            // try, so the finally steps do not run.
            if (string.IsNullOrEmpty(map.DataFilePath))
            {
                CloseProgress();
                return;
            }

            try
            {
                double progresscount = 0;

                int progress = 0;
                // The whole run works at below-normal priority; the finally sets the pool thread
                // back to Normal.
                System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                // Dispatcher.Invoke blocks this worker until the UI thread has run the handler, so
                // OnProgress subscribers run on the UI thread and see 0 before drawing starts.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    _Progress = progress;

                    if (OnProgress != null) OnProgress(this);
                }));

                DateTime timestart = DateTime.UtcNow;
                if (map.Load())
                {
                    // Set only when Load returns true. A failed load skips the drawing and both
                    // saves, while the finally still reports completion.
                    this._LastGenerated = map.DataTimeStamp;

                    // The loaded map's CachePath file is deleted before any drawing starts.
                    if (System.IO.File.Exists(map.CachePath)) { System.IO.File.Delete(map.CachePath); }

                    double progresstotal = map.Points.Count;
                    uint minbuttonvalue = 0;
                    uint maxbuttonvalue = 0;

                    List<MapPoint> hoverpoints = new List<MapPoint>();

                    System.Drawing.Pen myPen = new System.Drawing.Pen(System.Drawing.Brushes.Black);
                    // WPF bitmap at the map's native size. Lock must come before BackBuffer is
                    // used, and Unlock comes only after the GDI+ objects over it are disposed.
                    System.Windows.Media.Imaging.WriteableBitmap b = new System.Windows.Media.Imaging.WriteableBitmap(LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);
                    b.Lock();

                    // This GDI+ Bitmap is built over the WriteableBitmap's BackBuffer pointer and
                    // stride, so each Graphics call below writes straight into the WPF pixels.
                    // Both formats use four bytes per pixel.
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(b.PixelWidth, b.PixelHeight, b.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, b.BackBuffer);
                    System.Drawing.Graphics desktop = System.Drawing.Graphics.FromImage(bitmap);

                    foreach (MapPoint point in map.Points)
                    {
                        // Cancellation only ends the loop; the steps after it still run. The
                        // partial dots and hover points are saved and _HasData becomes true.
                        if (_CancelToken.IsCancellationRequested) { break; }

                        if (point.Value >= _MinimumHoverValue)
                        {
                            hoverpoints.Add(point);

                            if (point.Value > maxbuttonvalue) { maxbuttonvalue = point.Value; }
                            if (minbuttonvalue == 0 || point.Value < minbuttonvalue) { minbuttonvalue = point.Value; }
                        }

                        // Points are drawn at their raw X and Y in map-size pixels; the scaling to
                        // 752 by 423 happens only at save time.
                        desktop.DrawEllipse(myPen, point.X, point.Y, _DotDiameter, _DotDiameter);
                        progresscount++;
                        // Percentage of points drawn so far; with 1000 points, the 100th point
                        // gives 10.
                        progress = (int)(progresscount / progresstotal * 100);

                        // Reports lag five behind the real figure: at 10 percent it reports 5, and
                        // nothing is reported below 10. Many points can share one percentage, so
                        // the UI call repeats for each of them while the value stays on that
                        // multiple of five. The last value reported here is 95; CloseProgress sets
                        // 100.
                        if (progress > 5 && progress % 5 == 0)
                        {
                            CastSlowTimeSpell(progress - 5, 50, timestart);

                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                _Progress = progress - 5;

                                if (OnProgress != null ) OnProgress(this);
                            }));
                        }
                    }

                    _HasData = true;

                    // The hover image is drawn and saved from the collected list before the dot
                    // image is scaled and saved.
                    GenerateHoverImage(hoverpoints, _OutputHoverPath);

                    //Don't upscale and cache, rather let the UI scale it in the Image UI control so we save the overhead computation
                    //But we still scale the image here to the optimized number.
                    System.Drawing.Bitmap scaledimg = ResizeImage(bitmap, _ImageWidth, _ImageHeight);
                    // The scaled copy is disposed right after saving. The shared buffer is
                    // released in the order Graphics, Bitmap, then Unlock.
                    scaledimg.Save(_OutputPath, System.Drawing.Imaging.ImageFormat.Png);
                    scaledimg.Dispose();

                    desktop.Dispose();
                    bitmap.Dispose();
                    b.Unlock();

                    desktop = null;
                    bitmap = null;
                    b = null;
                }
            }
            finally
            {
                // The finally runs after a normal end, a failed load, cancellation or an exception
                // in the try. Subscribers get the final 100 report and the thread returns to
                // normal priority.
                WaitForGameDbItemToComplete();
                //Close the logger on completion or termination of the thread.
                CloseProgress();
                System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Normal;
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread: it forces a garbage collection, sets _Progress to
        /// 100, raises OnProgress once more and clears _ActiveTask. Because _Progress ends at 100,
        /// ReloadMap accepts the next request.
        /// </summary>
        void CloseProgress()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                GC.Collect();

                _Progress = 100; //Set to 100% to make sure this is set

                if (OnProgress != null) OnProgress(this);

                _ActiveTask = null;
            }));
        }

        /// <summary>
        /// Draws a filled white disc and a larger white ring for each hover point, each placed by
        /// subtracting half its computed size from the point. Sizes grow linearly with Value: at
        /// Value 1000 the scaled value is 15, the disc is 10 + 15 * 0.5 = 17.5 and the ring is 30 +
        /// 15 * 18 = 300 pixels across.
        /// </summary>
        static void DrawHoverPoints(List<MapPoint> hoverpoints, System.Drawing.Graphics g)
        {
            System.Drawing.Brush white = System.Drawing.Brushes.White;
            // The ring uses a one-pixel pen built from the white brush.
            System.Drawing.Pen graypen = new System.Drawing.Pen(white);
            foreach (MapPoint point in hoverpoints)
            {
                float percenthover = point.Value * _HoverPollingRate / 1000;
                float sizehoverbody = _HoverSmallestBody + (percenthover * _HoverPerSecond);

                float x = point.X - ((sizehoverbody) / 2);
                float y = point.Y - ((sizehoverbody) / 2);
                if (sizehoverbody > _HoverLargestBody) { sizehoverbody = _HoverLargestBody; }

                g.FillEllipse(white, x, y, sizehoverbody, sizehoverbody);

                float sizehoverperimeter = _PerimeterSmallestBody + ((percenthover * _PerimeterPerSecond));
                x = point.X - ((sizehoverperimeter) / 2);
                y = point.Y - ((sizehoverperimeter) / 2);

                g.DrawEllipse(graypen, x, y, sizehoverperimeter, sizehoverperimeter);
            }
        }

        /// <summary>
        /// Builds a separate blank canvas the same way as the dot image, draws only the hover
        /// shapes on it and saves the scaled PNG to imagepath. An empty list still produces a blank
        /// image file.
        /// </summary>
        private static void GenerateHoverImage(List<MapPoint> hoverpoints, string imagepath)
        {
            System.Windows.Media.Imaging.WriteableBitmap b = new System.Windows.Media.Imaging.WriteableBitmap(LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);
            b.Lock();

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(b.PixelWidth, b.PixelHeight, b.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, b.BackBuffer);
            System.Drawing.Graphics desktop = System.Drawing.Graphics.FromImage(bitmap);

            DrawHoverPoints(hoverpoints, desktop);
            //Scale and save image
            System.Drawing.Bitmap scaledimg = ResizeImage(bitmap, _ImageWidth, _ImageHeight);
            scaledimg.Save(imagepath, System.Drawing.Imaging.ImageFormat.Png);
            scaledimg.Dispose();

            desktop.Dispose();
            bitmap.Dispose();
            b.Unlock();

            desktop = null;
            bitmap = null;
            b = null;
        }

        #endregion

        /// <summary>
        /// by default we will not generate based on all maps but specific, so we need a flag here
        /// </summary>
        /// <param name="maps"></param>
        /// <param name="cachepath"></param>
        public void GenerateAllGames(List<MapDataMouse> maps, string cachepath)
        {
            // _IsAllGames and both output paths are set before the empty check, so they change
            // even when no work starts. With null or no maps, _Progress becomes 100 without
            // raising OnProgress and no task starts.
            _HasData = false;
            this._IsAllGames = true;
            _OutputPath = cachepath;
            _OutputHoverPath = System.IO.Path.ChangeExtension(cachepath, ".hover.png");

            if (maps == null || maps.Count == 0)
            {
                _Progress = 100;
                return;
            }

            _CancelTokenSource = new System.Threading.CancellationTokenSource();
            _CancelToken = _CancelTokenSource.Token;
            _ActiveTask = Task.Factory.StartNew(() =>
            {
                this.GenerateAllGamesMap(maps, cachepath, _CancelToken);
            }, _CancelToken);
        }

        /// <summary>
        /// Must be called in background
        /// </summary>
        void GenerateAllGamesMap(List<MapDataMouse> sourcemaps, string cachepath, System.Threading.CancellationToken canceltoken)
        {
            // Merges all maps into one dot image and one hover image: both canvases are created
            // once and every map draws onto them. Each canvas is scaled and saved only after the
            // loop. A failure in one map is logged and the next map still runs.
            try
            {
                System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                System.Collections.Generic.List<MapDataMouse> maps = new List<MapDataMouse>();
                // The new MapDataMouse objects carry only each source's DataFilePath, so loading
                // leaves the caller's list unchanged.
                foreach (MapDataMouse sourcemap in sourcemaps)
                {
                    MapDataMouse map = new MapDataMouse();
                    map.DataFilePath = sourcemap.DataFilePath;

                    maps.Add(map);
                }
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    _Progress = 0;

                    if (OnProgress != null) OnProgress(this);
                }));

                // Dots are dark gray here, against black for a single map.
                System.Drawing.Pen myPen = new System.Drawing.Pen(System.Drawing.Brushes.DarkGray);
                System.Windows.Media.Imaging.WriteableBitmap b = new System.Windows.Media.Imaging.WriteableBitmap(LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);
                b.Lock();

                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(b.PixelWidth, b.PixelHeight, b.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, b.BackBuffer);
                System.Drawing.Graphics desktop = System.Drawing.Graphics.FromImage(bitmap);

                System.Windows.Media.Imaging.WriteableBitmap hoverb = new System.Windows.Media.Imaging.WriteableBitmap(LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);
                hoverb.Lock();

                System.Drawing.Bitmap hoverbitmap = new System.Drawing.Bitmap(hoverb.PixelWidth, hoverb.PixelHeight, hoverb.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, hoverb.BackBuffer);
                System.Drawing.Graphics hoverdesktop = System.Drawing.Graphics.FromImage(hoverbitmap);

                uint minbuttonvalue = 0;
                uint maxbuttonvalue = 0;
                // Sum of the shares of the maps finished so far, in whole percent.
                int lastprogress = 0;

                List<MapPoint> hoverpoints = new List<MapPoint>();

                foreach (MapDataMouse map in maps)
                {
                    try
                    {
                        double progresscount = 0;
                        int progress = 0;
                        // Each map's share of the total, as a fraction of 1: 4 maps give 0.25
                        // each. Truncation drops part of the total, so with 3 maps each finished
                        // map adds (int)33.33 = 33 and the maps reach only 99 before the final
                        // 100.
                        double totalprogresspercent = (100d / maps.Count / 100d);

                        double progresstotal = 0;

                        // _HasData becomes true when any one map loads. A map whose Load fails
                        // still goes through the steps below.
                        bool loaded = map.Load();
                        if (loaded)
                        {
                            this._HasData = true;
                        }

                        // _LastGenerated keeps the newest timestamp across all maps. It is never
                        // lowered, so a newer value left from an earlier run stays.
                        if (map.DataTimeStamp > this._LastGenerated)
                        {
                            this._LastGenerated = map.DataTimeStamp;
                        }

                        if (System.IO.File.Exists(map.CachePath)) { System.IO.File.Delete(map.CachePath); }
                        progresstotal = map.Points.Count;

                        minbuttonvalue = 0;
                        maxbuttonvalue = 0;

                        // Cleared for each map because all maps share hoverdesktop; without this,
                        // earlier maps' hover shapes would be drawn again with every later map.
                        hoverpoints.Clear();

                        foreach (MapPoint point in map.Points)
                        {
                            // Cancellation ends the drawing for this map only. The outer loop
                            // still loads each remaining map and stops at its first point, and
                            // both images are then saved.
                            if (_CancelToken.IsCancellationRequested) { break; }
                            if (point.Value >= _MinimumHoverValue)
                            {
                                hoverpoints.Add(point);

                                if (point.Value > maxbuttonvalue) { maxbuttonvalue = point.Value; }
                                if (minbuttonvalue == 0 || point.Value < minbuttonvalue) { minbuttonvalue = point.Value; }

                            }

                            desktop.DrawEllipse(myPen, point.X, point.Y, _DotDiameter, _DotDiameter);
                            progresscount++;
                            progress = (int)(progresscount / progresstotal * 100);


                            // Overall percent is this map's percent times its share, plus the
                            // finished maps: with 4 maps, 40 percent of the second map reports
                            // (int)(40 * 0.25) + 25 = 35. Values of 100 or more are not raised
                            // here, which leaves the final report to the finally.
                            if (progress > 0 && progress % 5 == 0)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    _Progress = (int)(progress * totalprogresspercent) + lastprogress;

                                    if (OnProgress != null && _Progress < 100) OnProgress(this);
                                }));
                            }
                        }

                        //Paint the hover canvas
                        DrawHoverPoints(hoverpoints, hoverdesktop);

                        //update the last progressed amount in all-games progress mode
                        lastprogress += (int)(totalprogresspercent * 100);
                    }
                    catch (Exception)
                    {
                        // The exception is swallowed after this log line. A map that fails before
                        // its end adds no share to lastprogress.
                        ZallaRio.WriteLine("ERROR: GenerateAllGamesMap failed");
                    }
                }

                //Don't upscale and cache, rather let the UI scale it in the Image UI control so we save the overhead computation.
                System.Drawing.Bitmap scaledimg = ResizeImage(bitmap, _ImageWidth, _ImageHeight);
                // Both images are written only after every map is done, to the paths set in
                // GenerateAllGames. Each map's own CachePath file was deleted above and is not
                // written again here.
                scaledimg.Save(_OutputPath, System.Drawing.Imaging.ImageFormat.Png);
                scaledimg.Dispose();

                desktop.Dispose();
                bitmap.Dispose();
                b.Unlock();

                desktop = null;
                bitmap = null;
                b = null;

                //Scale the hover also
                System.Drawing.Bitmap scaledhover = ResizeImage(hoverbitmap, _ImageWidth, _ImageHeight);
                scaledhover.Save(_OutputHoverPath, System.Drawing.Imaging.ImageFormat.Png);
                scaledhover.Dispose();

                hoverdesktop.Dispose();
                hoverbitmap.Dispose();
                hoverb.Unlock();

                hoverdesktop = null;
                hoverbitmap = null;
                hoverb = null;
            }
            finally
            {
                // Mirrors CloseProgress: a garbage collection, a final 100 report and the clearing
                // of _ActiveTask on the UI thread. This runs even when the try throws outside the
                // map loop.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    GC.Collect();
			
                    _Progress = 100; //SEt to 100% to make sure this is set

                    if (OnProgress != null) OnProgress(this);

                    _ActiveTask = null;
                }));

                System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Normal;
            }
        }

        /// <summary>
        /// This wrapper will only reload if it was completed, this prevents slamming the system with rapid calls
        /// </summary>
        public void ReloadMap()
        {
            // _Progress reaches 100 only with a run's final report, so calls made while a run is
            // still going are dropped, not queued.
            if (this._Progress >= 100)
            {
                this.Generate();
            }
        }

        /// <summary>
        /// Resizes the image to the specified width and height.
        /// </summary>
        /// <param name="image">The image to resize.</param>
        /// <param name="width">The width to resize to.</param>
        /// <param name="height">The height to resize to.</param>
        /// <returns>The resized image.</returns>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            // Draws the whole source into a new bitmap of the given size with bicubic filtering,
            // stretching it without keeping the aspect ratio. The source's DPI is copied onto the
            // result. The caller owns the returned bitmap and must dispose it; the source is left
            // undisposed.
            System.Drawing.Bitmap destImage = new System.Drawing.Bitmap(width, height);
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                graphics.DrawImage(image, 0, 0, destImage.Width, destImage.Height);
            }

            return destImage;
        }
    }
}
