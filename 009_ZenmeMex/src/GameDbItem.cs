/*
 * Fetches a game's cover art and screenshot from a remote game database, saves them as local image
 * files, then reports back on the UI thread. Download checks the guid and both paths, then starts
 * DownloadTask on a worker task. DownloadTask reads the game's XML record through LoadXmlItem,
 * pulls each missing image with GetImageFromUrl, shrinks the cover with ResizeImage and writes
 * both files. The ItemDownloadCompleted event and the _IsCompleted flag are touched from the
 * worker only through Application.Current.Dispatcher, so handlers run on the UI thread.
 * GameDbServerItem carries the four values read from the XML record.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Net;
using System.Windows.Threading;
using System.Windows;
using System.IO;
using System.Threading.Tasks;
using Ixtelin.DataTracking.Logs;
using System.Drawing;
using System.Threading;

namespace ZenmeMex
{
    /// <summary>
    /// One instance handles one game's images. _IsCompleted becomes true when a download run ends,
    /// or at once for an empty guid, and nothing here sets it back to false.
    /// </summary>
    public class GameDbItem
    {
        //Server info
        private static string _ServerUrl = "http://gamedb.example";
        /// <summary>
        /// Appended after _ServerUrl and the guid to form the record address, in the form
        /// "{_ServerUrl}/{guid}/gameinfo.xml".
        /// </summary>
        private static string _GameInfoXml = "gameinfo.xml";

        //Vars
        private Task _ActiveTask = null;
        private CancellationToken _CancelToken;
        private CancellationTokenSource _CancelTokenSource;
        /// <summary>
        /// Read through IsCompleted. DownloadTask writes it only inside Dispatcher.Invoke, so those
        /// writes happen on the UI thread.
        /// </summary>
        private bool _IsCompleted = false;

        public string GuidString { get; set; }

        /// <summary>
        /// Raised on the UI thread with the guid and both paths when DownloadTask ends, whether or
        /// not any image was saved. The success path and the finally block share _IsCompleted, so
        /// one run does not raise it twice.
        /// </summary>
        public event GameDbItemDownloadCompletedDelegate ItemDownloadCompleted;

        public bool IsCompleted
        {
            get
            {
                return _IsCompleted;
            }
        }

        /// <summary>
        /// Starts DownloadTask on a thread-pool task and returns at once. If any argument is null
        /// or empty, it returns with nothing started and IsCompleted left unchanged.
        /// </summary>
        public void Download(string guid, string avatarpath, string backgroundpath)
        {
            //Check parameters
            if (string.IsNullOrEmpty(guid) ||
                string.IsNullOrEmpty(avatarpath) ||
                string.IsNullOrEmpty(backgroundpath))
            {
                return;
            }

            //Save properties
            GuidString = guid;

            //Check if invalid guidstring
            if (string.IsNullOrEmpty(GuidString) ||
                string.Compare(GuidString, Guid.Empty.ToString()) == 0)
            {
                // A guid equal to Guid.Empty's text means there is nothing to fetch. The item
                // counts as complete, but no event is raised.
                _IsCompleted = true;
                return;
            }

            //Init thread
            _CancelTokenSource = new CancellationTokenSource();
            _CancelToken = _CancelTokenSource.Token;
            // The lambda reads GuidString and _CancelToken from the instance when it runs. Because
            // the token is also handed to StartNew, a token cancelled before the task starts keeps
            // it from running at all.
            _ActiveTask = Task.Factory.StartNew(() => DownloadTask(GuidString, avatarpath, backgroundpath, _CancelToken), _CancelToken);
        }

        /// <summary>
        /// Fetches only the images whose target file does not exist yet. When both files are
        /// already present, the run does no network work and only raises the completion event from
        /// finally.
        /// </summary>
        public void DownloadTask(string guid, string avatarpath, string backgroundpath, CancellationToken canceltoken)
        {
            try
            {
                //Check the validity of the parameters
                var needsAvatar = !string.IsNullOrEmpty(avatarpath);
                var needsBackground = !string.IsNullOrEmpty(backgroundpath);

                //Check for qhether the file exist or not
                needsAvatar = needsAvatar && !File.Exists(avatarpath);
                // Example: if the avatar file is present and the background file is missing,
                // needsAvatar is false and needsBackground is true, so only the screenshot is
                // fetched.
                needsBackground = needsBackground && !File.Exists(backgroundpath);

                //Download
                if (needsAvatar || needsBackground)
                {
                    //Fetch the xml first
                    var xmlurl = string.Format("{0}/{1}/{2}", _ServerUrl, guid, _GameInfoXml);
                    // The avatar file name without its extension serves only as a label in the log
                    // line that LoadXmlItem writes on failure. A null result skips both images.
                    var serverItem = LoadXmlItem(Path.GetFileNameWithoutExtension(avatarpath), xmlurl);

                    //Check if we got the server item correctly
                    if (serverItem != null)
                    {
                        //Update the avatar
                        System.Drawing.Image avimg = null;
                        if (needsAvatar)
                        {
                            avimg = GetImageFromUrl(serverItem.cover_art);
                            if (avimg != null)
                            {
                                EnsureDirectoryExists(avatarpath);
                                // The cover is stretched to exactly 494 by 278 pixels, whatever
                                // the source's aspect ratio.
                                var bitmap = ResizeImage(avimg, 494, 278);
                                var temppath = Path.ChangeExtension(avatarpath, ".temp");
                                // Writing to a .temp sibling and then moving it means a
                                // half-written PNG never appears under avatarpath. File.Move
                                // throws if avatarpath exists by then, and that lands in the catch
                                // below.
                                bitmap.Save(temppath, System.Drawing.Imaging.ImageFormat.Png);
                                bitmap.Dispose();
                                Thread.Sleep(300);
                                File.Move(temppath, avatarpath);
                            }
                        }

                        //Udpate the background
                        System.Drawing.Image bgimg = null;
                        if (needsBackground)
                        {
                            bgimg = GetImageFromUrl(serverItem.screen_shot);
                            if (bgimg != null)
                            {
                                EnsureDirectoryExists(backgroundpath);
                                // Unlike the cover, the screenshot is saved at its downloaded
                                // size, straight to its final path.
                                bgimg.Save(backgroundpath);
                            }
                        }

                        //Do the callback to tell db how we are doing
                        if (avimg != null || bgimg != null)
                        {
                            if (ItemDownloadCompleted != null)
                            {
                                Thread.Sleep(300);
                                // Invoke blocks the worker until the UI thread has run the
                                // handler. _IsCompleted is set first, so the finally block sees it
                                // and does not raise the event again.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    _IsCompleted = true;
                                    ItemDownloadCompleted(guid, avatarpath, backgroundpath);
                                }));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("GameDBItem DownloadTask failed: " + e.Message);
            }
            finally
            {
                // Runs after success, failure or an exception. It marks the item complete and
                // raises the event only when the success path above has not already done so.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (!_IsCompleted)
                    {
                        _IsCompleted = true;
                        if (ItemDownloadCompleted != null)
                        {
                            ItemDownloadCompleted(guid, avatarpath, backgroundpath);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Creates the parent folder of filepath if it is missing. CreateDirectory also creates any
        /// missing folders above it.
        /// </summary>
        private static void EnsureDirectoryExists(string filepath)
        {
            var directory = Path.GetDirectoryName(filepath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
       
        /// <summary>
        /// Reads the record at xmlurl and copies the first &lt;game&gt; element found anywhere in
        /// the document into a GameDbServerItem. Returns null if there is no &lt;game&gt; element,
        /// or if the fetch or the parse throws, which is logged.
        /// </summary>
        public static GameDbServerItem LoadXmlItem(string name, string xmlurl)
        {
            GameDbServerItem item = null;
            try
            {
                XDocument doc;
                // DTDs are skipped, and with no resolver no external entities are fetched, so only
                // xmlurl itself is read.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var reader = XmlReader.Create(xmlurl, settings))
                {
                    doc = XDocument.Load(reader);
                }
                var game = doc.Descendants("game");
                if (game != null && game.Count() > 0)
                {
                    var first = game.First();
                    if (first != null)
                    {
                        item = new GameDbServerItem();
                        // A missing child element yields an empty string rather than null, so the
                        // values go straight to GetImageFromUrl, which treats empty as no image.
                        item.game_id = (first.Element("game_id") != null) ? first.Element("game_id").Value : "";
                        item.title = (first.Element("title") != null) ? first.Element("title").Value : "";
                        item.cover_art = (first.Element("cover_art") != null) ? first.Element("cover_art").Value : "";
                        item.screen_shot = (first.Element("screen_shot") != null) ? first.Element("screen_shot").Value : "";
                    }
                }
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine(DateTime.Now, "Could not download from gamedb: " + name + " : " + xmlurl + " : " + e.Message);
            }
            return item;
        }

        /// <summary>
        /// Downloads url and decodes it as a GDI+ image. Returns null for an empty url, a non-OK
        /// response, an image with zero width or height, or any exception, which is logged.
        /// </summary>
        public static System.Drawing.Image GetImageFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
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
                            // The body is copied into a MemoryStream because Image.FromStream
                            // needs its stream to stay readable for the image's lifetime. The
                            // response stream closes at the end of the using block, but the memory
                            // stream stays open.
                            var memstream = new MemoryStream();
                            stream.CopyTo(memstream);
                            memstream.Position = 0;
                            var image = System.Drawing.Image.FromStream(memstream);
                            if (image != null)
                            {
                                if (image.Width > 0 && image.Height > 0)
                                {
                                    return image;
                                }
                            }
                            return null;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine(DateTime.Now, "ERROR: GameDBItem GetImageFromUrl failed : " + url + " : " + e.Message);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Draws the whole source into a new width-by-height bitmap, scaling without keeping the
        /// aspect ratio, and copies the source DPI onto it. The caller owns the returned bitmap and
        /// must dispose it.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            //create a new Bitmap the size of the new image
            Bitmap bitmap = new Bitmap(width, height);
            //set the resolution of the new image the same as theresolution of the original image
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
    }
    //End of Class

    public class GameDbServerItem
    {
        /// <summary>
        /// Filled by LoadXmlItem from the matching child of the first &lt;game&gt; element, or set
        /// to an empty string when that child is absent.
        /// </summary>
        public string game_id;
        public string title;
        /// <summary>
        /// cover_art and screen_shot hold the image URLs that DownloadTask passes to
        /// GetImageFromUrl.
        /// </summary>
        public string cover_art;
        public string screen_shot;
    }
}
//End of namespace
