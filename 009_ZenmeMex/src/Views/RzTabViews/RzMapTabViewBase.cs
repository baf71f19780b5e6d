/*
 * Holds the background image paths for a map-style tab view and manages that image. A static
 * helper fills an Image from a file and falls back to a default image's source, and an instance
 * method deletes the stored background file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;

using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.FrontEnd;
using Ixtelin.DataTracking.Logs;
using Ixtelin.Sharing.UI;
using Ixtelin.Wpf.Localization;

using ZenmeMex.UserControls;

namespace ZenmeMex.Views
{
    public class RzMapTabViewBase : RzTabViewBase
    {
        protected string _GameName = "";
        protected string _BackgroundImagePath = "";
        protected string _DefaultBackgroundImagePath = "";

        #region Static Methods
        public string BackgroundImagePath
        {
            get { return this._BackgroundImagePath; }
        }
        public string DefaultBackgroundImagePath
        {
            get { return this._DefaultBackgroundImagePath; }
        }
        //helper function to load background image file
        public static void LoadBackgroundImage(Image imgdefault, Image imgbackground, String path)
        {
            // The default image is shown and the background source is cleared first, so a failed
            // load leaves the background empty. The load exception is logged and swallowed.
            imgdefault.Visibility = Visibility.Visible;
            imgbackground.Source = null;
            if (File.Exists(path))
            {
                try
                {
                    imgbackground.Source = RzUiHelper.LoadImage(path);
                }
                catch (Exception)
                {
                    ZallaRio.WriteLine("LoadBackgroundImage failed");
                }
            }
            else if (imgdefault != null && imgdefault.Source != null)
            {
                // When no file exists at the path, the default image's source is copied if it has
                // one, so both images show the same picture.
                imgbackground.Source = imgdefault.Source;
            }
        }
        #endregion Static Methods

        #region Implemented Methods
        public void ResetBackgroundImage()
        {
            // After this delete, LoadBackgroundImage with the same path takes the fallback branch
            // and shows the default picture.
            if (File.Exists(_BackgroundImagePath))
                File.Delete(_BackgroundImagePath);
        }
        #endregion Implemented Methods
    }

}
