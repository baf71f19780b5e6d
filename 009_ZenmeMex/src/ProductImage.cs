/*
 * Keeps one device file, either an image or an XML file, at a local path, fetches it from the
 * device image server when it is missing, and records the outcome in Status. Setting ImagefilePath
 * is what starts the work. An existing file marks Succeeded at once; otherwise Download runs
 * DownloadTask on a worker task, which uses GetFileFromUrl for the XML types and GetImageFromUrl
 * for the rest. DownloadTask sets Status on the worker thread, then raises OnStateChanged on the
 * UI thread. RetryIfNeeded repeats the same path after a failure, up to the configured retry
 * count.
 */
using System;
using System.Net;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Windows.Threading;
using Ixtelin.DataTracking.Logs;
using System.Windows;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.FrontEnd;
using System.Threading.Tasks;
namespace ZenmeMex
{
    public class ProductImage
    {
        //Vars
        private int _retryCount = 0;
        /// <summary>
        /// Starts as Unknown, and DownloadTask sets it to Succeeded or Failed. If DownloadTask
        /// throws before that point, the value stays as it was.
        /// </summary>
        private RzImageStatus _status = RzImageStatus.Unknown;
        private string _ImagefilePath = string.Empty;
        private DeviceDescriptor _dd;
        private RzImageType _Imagetype;
        private Task _ActiveTask = null;
        private CancellationToken _CancelToken;
        private CancellationTokenSource _CancelTokenSource;
        
        public RzImageType Imagetype
        {
            get { return _Imagetype; }
            set { _Imagetype = value; }
        }

        public ProductImage(RzImageType type)
        {
            _Imagetype = type;
        }

        public DeviceDescriptor dd
        {
            get { return _dd; }
            set { _dd = value; }
        }

        public RzImageStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string ImagefilePath
        {
            get { return _ImagefilePath; }
            // Assigning a path does more than store it, because it may start a download; see
            // SetImagefilePath.
            set { SetImagefilePath(value); }
        }

        /// <summary>
        /// When the file already exists, Status becomes Succeeded and no OnStateChanged event is
        /// raised. Otherwise the URL is the server base plus only the file name, so a path ending
        /// in img\mouse.png requests DEVICEIMAGESURL + "mouse.png".
        /// </summary>
        private void SetImagefilePath(string path)
        {
            _ImagefilePath = path;

            if(File.Exists(path))
            {
                Status = RzImageStatus.Succeeded;
                return;
            }

            var urlpath = ServerDefinitions.DEVICEIMAGESURL + Path.GetFileName(path);
            Download(urlpath, path);
        }

        public void Download(string urlPath, string imgPath)
        {
            //Init thread
            _CancelTokenSource = new CancellationTokenSource();
            _CancelToken = _CancelTokenSource.Token;
            // The lambda reads Imagetype and _CancelToken from the instance. A token cancelled
            // before the task starts keeps it from running.
            _ActiveTask = Task.Factory.StartNew(() => DownloadTask(urlPath, imgPath, Imagetype, _CancelToken), _CancelToken);
        }

        /// <summary>
        /// Every exit, including the empty-argument return and exceptions, passes through finally.
        /// So OnStateChanged is raised once per run whenever a handler is attached.
        /// </summary>
        public void DownloadTask(string urlPath, string imgPath, RzImageType imgtype, CancellationToken canceltoken)
        {
            try
            {
                if (string.IsNullOrEmpty(urlPath) || string.IsNullOrEmpty(imgPath))
                {
                    _status = RzImageStatus.Failed;
                    return;
                }

                bool success = false;
                switch (imgtype)
                {
                    // Property and layout XML are saved byte for byte. Every other type must
                    // decode as an image first, so a body that is not an image fails.
                    case RzImageType.PropertyXML:
                    case RzImageType.LayoutXML:
                        success = GetFileFromUrl(urlPath, imgPath);
                        break;
                    default:
                        success = GetImageFromUrl(urlPath, imgPath);
                        break;
                }

                if (success)
                {
                    _status = RzImageStatus.Succeeded;
                    Thread.Sleep(300);
                }
                else
                {
                    _status = RzImageStatus.Failed;
                }
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("ERROR: DownloadTask failed: " + e.Message);
            }
            finally
            {
                // Invoke waits for the handler to finish on the UI thread, so the worker stays
                // blocked until listeners have seen the new Status.
                if(OnStateChanged != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        OnStateChanged(this, new EventArgs());
                    }));
                }
            }
        }

        private static void EnsureDirectoryExists(string filepath)
        {
            var directory = Path.GetDirectoryName(filepath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Downloads url to a .temp sibling and renames it to fileFullPath. Returns false for an
        /// empty url, for a file under 100 bytes (the .temp file stays on disk), or for any
        /// exception, such as File.Move finding fileFullPath already present.
        /// </summary>
        public static bool GetFileFromUrl(string url, string fileFullPath)
        {
            if (string.IsNullOrEmpty(url))
            {
                ZallaRio.WriteLine("GetFileFromUrl url is empty");
                return false;
            }

            try
            {
                using (WebClient wc = new WebClient())
                {
                    EnsureDirectoryExists(fileFullPath);
                    var temppath = Path.ChangeExtension(fileFullPath, ".temp");
                    wc.DownloadFile(url, temppath);
                    Thread.Sleep(200);
                    FileInfo fileInfo = new FileInfo(temppath);
                    // Example: a 60-byte body is rejected, and a 100-byte body passes.
                    if (fileInfo.Length < 100)
                    {
                        ZallaRio.WriteLine("ERROR: GetFileFromUrl invalid downloaded file: " + fileFullPath);
                        return false;
                    }
                    File.Move(temppath, fileFullPath);
                    ZallaRio.WriteLine(DateTime.Now, "GetFileFromUrl " + url + " saved to " + fileFullPath);
                    return true;
                }
            }
            catch (Exception) { ZallaRio.WriteLine(DateTime.Now, "ERROR: GetFileFromUrl failed: " + url); }

            return false;
        }

        /// <summary>
        /// Works like GetFileFromUrl, but the body must decode as an image with a nonzero size, and
        /// the decoded image is saved again rather than copied. Every failure, including an
        /// exception, returns false with one log line.
        /// </summary>
        public static bool GetImageFromUrl(string url, string fileFullPath)
        {
            if (string.IsNullOrEmpty(url))
            {
                ZallaRio.WriteLine("GetImageFromUrl url is empty");
                return false;
            }

            try
            {
                var httprequest = (HttpWebRequest)WebRequest.Create(url);
                using (var httpresponse = (HttpWebResponse)httprequest.GetResponse())
                {
                    if (httpresponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (var stream = httpresponse.GetResponseStream())
                        {
                            var image = Image.FromStream(stream);
                            if (image != null)
                            {
                                if (image.Width > 0 && image.Height > 0)
                                {
                                    EnsureDirectoryExists(fileFullPath);
                                    var temppath = Path.ChangeExtension(fileFullPath, ".temp");
                                    image.Save(temppath);
                                    Thread.Sleep(300);
                                    File.Move(temppath, fileFullPath);
                                    ZallaRio.WriteLine(DateTime.Now, "GetImageFromUrl " + url + " saved to " + fileFullPath);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            ZallaRio.WriteLine("FAILED: GetImageFromUrl failed: " + url);
            return false;
        }

        /// <summary>
        /// Scales the whole source into a new width-by-height bitmap without keeping the aspect
        /// ratio. The caller disposes the result.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            //create a new Bitmap the size of the new image
            Bitmap bitmap = new Bitmap(width, height);
            //set the resolution of the new image the same as the resolution oimage
            bitmap.SetResolution(image.HorizontalResolution,
                    image.VerticalResolution);
            //create a new graphic from the Bitmap
            using (System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(bitmap))
            {            
                graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                //draw the image into the target bitmap
                graphic.DrawImage(image, 0, 0, bitmap.Width, bitmap.Height);
            }

            //Return the image
            return bitmap;
        }

        /// <summary>
        /// Retries only a failed item, and only while _retryCount is below
        /// Properties.Settings.Default.RetryCount. With RetryCount 3, calls after the first three
        /// failures retry and the fourth does nothing. Running SetImagefilePath again may find the
        /// file already present and succeed without a download.
        /// </summary>
        public void RetryIfNeeded()
        {
            if (Status == RzImageStatus.Failed && _retryCount < Properties.Settings.Default.RetryCount)
            {
                ZallaRio.WriteLine("Retry " + _retryCount);
                _retryCount++;
                // Status reads Unknown until the new attempt sets it again.
                Status = RzImageStatus.Unknown;
                SetImagefilePath(_ImagefilePath);
            }
        }

        #region Event
        /// <summary>
        /// Raised only by DownloadTask, on the UI thread, with this ProductImage as the sender.
        /// </summary>
        public event EventHandler OnStateChanged;
        #endregion
    }
}
//End of namespace
