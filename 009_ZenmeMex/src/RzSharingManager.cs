using System;
using System.IO;
using System.Windows;
using Ixtelin.DataTracking.Logs;
using Ixtelin.Sharing.UI;
using Ixtelin.Sharing.UI.Wpf;
using ZenmeMex.Views;

namespace ZenmeMex
{
    /// <summary>
    /// Holds the social networks the program can post to (the share clients of 008) and posts the screenshot cache to them.
    /// Facebook and Sina Weibo have no client in 008: they stay null.
    /// </summary>
    public class RzSharingManager
    {
        private const string _TwitterTokenFileName = "twitter.token";
        private const string _TencentTokenFileName = "tencent.token";
        private const string _ScreenShotFileName = "share.png";

        private IRzViewHost _Host;
        private string _OfflineUserFolder = "";
        private RzShareBase _Facebook = null;
        private RzShareBase _Twitter = null;
        private RzShareBase _SinaWeibo = null;
        private RzShareBase _Tencent = null;

        public RzSharingManager(IRzViewHost host)
        {
            _Host = host;
        }

        public RzShareBase Facebook
        {
            get { return _Facebook; }
        }

        public RzShareBase Twitter
        {
            get { return _Twitter; }
        }

        public RzShareBase SinaWeibo
        {
            get { return _SinaWeibo; }
        }

        public RzShareBase Tencent
        {
            get { return _Tencent; }
        }

        /// <summary>
        /// Creates the share clients; each keeps its sign-in token in the user's offline folder.
        /// Called on the loading worker, so the clients are made on the window's thread.
        /// </summary>
        public void Initialize(string offlineUserFolder)
        {
            // A null folder becomes an empty string, so each token path is just the file name,
            // taken relative to the current directory.
            _OfflineUserFolder = offlineUserFolder ?? "";

            // Invoke waits for the delegate to finish, so Twitter and Tencent are set by the time
            // Initialize returns.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Window window = _Host.GetWindow();
                _Twitter = new RzTwitter(window, Path.Combine(_OfflineUserFolder, _TwitterTokenFileName));
                _Tencent = new RzTencent(window, Path.Combine(_OfflineUserFolder, _TencentTokenFileName));
            }));
        }

        /// <summary>
        /// The share client of a network, or null when there is none.
        /// </summary>
        public RzShareBase GetShare(RzSharingTypes sharetype)
        {
            switch (sharetype)
            {
                case RzSharingTypes.Facebook:
                    return _Facebook;
                case RzSharingTypes.Twitter:
                    return _Twitter;
                case RzSharingTypes.SinaWeibo:
                    return _SinaWeibo;
                case RzSharingTypes.TencentWeibo:
                    return _Tencent;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Saves the screenshot cache as a PNG file and posts it with the text to the network;
        /// the user is told when the post has succeeded or failed.
        /// </summary>
        public void ShareScreenShotCache(RzSharingTypes sharetype, string text, string uploadingtext, string succeededtext, string failedtext)
        {
            RzShareBase share = GetShare(sharetype);
            // A client that exists but is not Connected counts as a failure. The user still gets
            // the failed text rather than silence.
            if (share == null || share.State != RzSharingStates.Connected)
            {
                ZallaRio.WriteLine("Sharing - no connected account for " + sharetype.ToString());
                ShowResult(failedtext);
                return;
            }

            // A fixed name in the temp folder means each share overwrites the file of the one
            // before. Its name "share" never matches the check in SaveScreenshotCache, so the text
            // grid stays hidden.
            string imagepath = Path.Combine(Path.GetTempPath(), _ScreenShotFileName);
            RzUiHelper.SaveScreenshotCache(imagepath);

            ICancellableTask task = share.Post(imagepath, text, new PostMonitor(this, succeededtext, failedtext));
            // A null task is taken as the post never starting, so the failure is reported here.
            if (task == null)
            {
                ShowResult(failedtext);
            }
        }

        private void ShowResult(string text)
        {
            ZallaRio.WriteLine("Sharing - " + text);
            // BeginInvoke queues the modal box on the UI thread and returns at once, so a progress
            // callback never waits for the user to close it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageBox.Show(_Host.GetWindow(), text);
            }));
        }

        /// <summary>
        /// Follows one post: reports success when the upload reaches 100%, failure on an error.
        /// </summary>
        private class PostMonitor : IRzShareProgressMonitor
        {
            private RzSharingManager _Manager;
            private string _SucceededText;
            private string _FailedText;
            /// <summary>
            /// Set by the first result so that each post shows one message only, even if 100% is
            /// reported again or an error follows.
            /// </summary>
            private bool _Done = false;

            public PostMonitor(RzSharingManager manager, string succeededtext, string failedtext)
            {
                _Manager = manager;
                _SucceededText = succeededtext;
                _FailedText = failedtext;
            }

            public void TriggerOnProgress(RzPostProgress progress)
            {
                // Using >= rather than == still catches a value above 100. A null progress is
                // ignored.
                if (!_Done && progress != null && progress.Progress >= 100)
                {
                    _Done = true;
                    _Manager.ShowResult(_SucceededText);
                }
            }

            public void TriggerOnError(string error)
            {
                if (!_Done)
                {
                    _Done = true;
                    ZallaRio.WriteLine("Sharing - error: " + error);
                    _Manager.ShowResult(_FailedText);
                }
            }
        }
    }
}
