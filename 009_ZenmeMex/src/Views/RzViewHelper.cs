/*
 * Static helpers for WPF views: opacity fades that show and hide user controls, file open and save
 * dialogs, screenshot sharing and saving, and bitmap conversions between WPF and System.Drawing.
 * The fade-out records its animation and target in two shared static fields, which its completion
 * handler clears only when the finished view is still the one recorded. The cropping path chains
 * the conversions: the WPF image is encoded to BMP and loaded into GDI, cropped, then turned back
 * into a BitmapSource through an HBITMAP. Everything here touches UI objects, so callers run it on
 * the UI thread.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using Ixtelin.DataTracking.Logs;
using Ixtelin.DataTracking.Common.Utils;
using System.Windows.Media;
using Ixtelin.Sharing.UI;
using System.Windows.Interop;
using ZenmeMex.Effects;

namespace ZenmeMex.Views
{
    public static class RzViewHelper
    {
        #region Animated Transition
        /// <summary>
        /// Shared by every fade-out, so a newer AnimateDeactivateView call overwrites the record of
        /// an earlier one.
        /// </summary>
        public static DoubleAnimation _LastAnimation = null;
        public static UserControl _LastAnimatedUserControl = null;
        #endregion

        #region Constants
        public static readonly double GameListExpandedWidth = 213f;
        public static readonly double GameListCollapseWidth = 133f;
        public static readonly double GameListCollapseWidthSettings = 80f;
        #endregion

        #region UserControls and Views
        public static void AnimateActivateView(UserControl view)
        {
            if(view != null)
            {
                // Passing null removes any running opacity animation, such as an unfinished
                // fade-out, so the fade-in below starts from the forced 0.
                view.BeginAnimation(UserControl.OpacityProperty, null);
                view.Opacity = 0;
                view.ShowSelfWithParent();
                // Only a target value is given, so the animation runs from the current opacity (0)
                // to 1 over 150 ms.
                var fadeintransition = new DoubleAnimation(1f, TimeSpan.FromMilliseconds(150));
                view.BeginAnimation(UserControl.OpacityProperty, fadeintransition);
            }
        }

        public static void AnimateActivateViewTab(UserControl view, bool tothelefttotheleft)
        {
            if (view != null)
            {         
                // Shows the view at once, without any opacity animation.
                view.ShowSelfWithParent();
            }
        }

        public static void AnimateDeactivateView(UserControl view)
        {
            if (view != null)
            {
                // Clears a running animation first so the new fade-out starts from the view's
                // current base opacity.
                view.BeginAnimation(UserControl.OpacityProperty, null);
                _LastAnimation = new DoubleAnimation(0f, TimeSpan.FromMilliseconds(150));
                // Hiding is deferred to completion so the fade stays visible before the view
                // collapses.
                _LastAnimation.Completed += delegate(object sender, EventArgs args) { AnimateDeactivateViewCompleted(view); };
                _LastAnimatedUserControl = view;                
                view.BeginAnimation(UserControl.OpacityProperty, _LastAnimation);
            }
        }

        private static void AnimateDeactivateViewCompleted(UserControl view)        
        {
            view.HideSelfWithParent();
            // An earlier fade-out finishing after a newer one began must not wipe the newer
            // record, so the fields are cleared only when the recorded view still matches.
            if (_LastAnimatedUserControl == view)
            {                
                _LastAnimation = null;            
                _LastAnimatedUserControl = null;
            }
        }
        #endregion

        #region Save and Open Dialogs
        public static string ShowOpenDialog(string defaultfilename, string defaultext, string filters)
        {
            var dlg = new OpenFileDialog();
            dlg.FileName = defaultfilename;
            dlg.DefaultExt = defaultext;
            dlg.Filter = filters;

            // ShowDialog returns a nullable bool; a cancel or a null result both give
            // string.Empty, which callers check with IsNullOrEmpty.
            if(dlg.ShowDialog() == true)
            {
                return dlg.FileName;
            }
            return string.Empty;
        }

        public static string ShowSaveDialog(string defaultfilename, string defaultext, string filters)
        {
            var dlg = new SaveFileDialog();
            dlg.FileName = defaultfilename;
            dlg.DefaultExt = defaultext;
            dlg.Filter = filters;

            if (dlg.ShowDialog() == true)
            {
                return dlg.FileName;
            }
            return string.Empty;
        }
        #endregion

        #region Social Network Functions
        public static void ShareToSocialMedia(IRzViewHost host, RzSharingTypes sharetype, string title, string uploadingtext, string succeededtext, string failedtext)
        {
            // The publish dialog is owned by the host window; nothing is shared unless it returns
            // OK, and its Text is passed along as the message.
            var result = RzDialogPublish.Execute(host.GetWindow(), title);
            if (result.Result == RzDialogResult.OK)
            {
                ZallaRio.WriteLine("Sharing - " + uploadingtext);
                host.SharingManager.ShareScreenShotCache(sharetype, result.Text, uploadingtext, succeededtext, failedtext);
            }
        }

        public static RenderTargetBitmap RenderBitmap(FrameworkElement element)
        {
            if (element == null)
            {
                return null;
            }

            double pad_left = 0.0;
            double pad_top = 0.0;
            int pad_right = 0;
            int pad_bottom = 0;

            // ActualWidth is truncated, so a 100.7-wide element yields a 100-pixel bitmap; with
            // the zero paddings the size is exactly the element's.
            int width = (int)element.ActualWidth + pad_right;
            int height = (int)element.ActualHeight + pad_bottom;
            // A collapsed or not-yet-measured element has zero size, and the method then returns
            // null instead of a bitmap.
            if (width == 0 || height == 0)
            {
                return null;
            }
            PixelFormat pixelformat = PixelFormats.Default;

            VisualBrush brush = new VisualBrush(element);
            
            //create visual
            DrawingVisual visual = new DrawingVisual();
            DrawingContext drawingContext = visual.RenderOpen();
            // The element is painted through a VisualBrush into a DrawingVisual, so it is captured
            // at its current look without being moved in the tree.
            drawingContext.DrawRectangle(brush, null, new System.Windows.Rect(pad_left, pad_top, width, height));
            drawingContext.Close();

            // At 96 DPI one device-independent unit maps to one pixel, so the bitmap matches the
            // element's on-screen size in units.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, pixelformat);
            bitmap.Render(visual);            

            return bitmap;
        }        
        #endregion     
   
        public static void SetColorizerEffect(Image image, double value)
        {
            // The 0..1 style offset picks a colour from the full spectrum, and the new effect
            // replaces any effect already on the image.
            var color = RzUiHelper.GetFullSpectrumColorAtOffset(value);
            var effect = new MouseMapColorizer();
            effect.Filtercolor = color;
            image.Effect = effect;
        }

        public static void ShareToFile(Ixtelin.DataTracking.Common.GameItem activegame, string suffix)
        {
            //Check null
            if(activegame == null)
            {
                return;
            }

            //Suggest the default filename 
            var defaultname = SafeFileName.GenerateSafeFilename(activegame.DisplayName) + suffix;

            //Save screenshot to file
            var filepath = RzViewHelper.ShowSaveDialog(defaultname, ".png", "PNG Images (.png)|*.png");
            if (!string.IsNullOrEmpty(filepath))
            {
                // Writes the cached screenshot only when the user picked a path; cancelling leaves
                // nothing written.
                RzUiHelper.SaveScreenshotCache(filepath);
            }
        }

        public static void ShareToFacebook(Ixtelin.DataTracking.Common.GameItem activegame, string suffix)
        {
            //Check null
            if (activegame == null)
            {
                return;
            }

            //Suggest the default filename 
            var defaultname = SafeFileName.GenerateSafeFilename(activegame.DisplayName) + suffix;

            //Save screenshot to file
            var filepath = RzViewHelper.ShowSaveDialog(defaultname, ".png", "PNG Images (.png)|*.png");
            if (!string.IsNullOrEmpty(filepath))
            {
                RzUiHelper.SaveScreenshotCache(filepath);
            }
        }

        public static BitmapSource ConvertBitmapTo96DPI(BitmapImage bitmapImage)
        {
            if (bitmapImage != null)
            {
                // Already-96 images are returned as the same instance, with no copy.
                if (bitmapImage.DpiX == 96 && bitmapImage.DpiY == 96)
                {
                    return bitmapImage;
                }
                try
                {
                    double dpiOfImage = 96;
                    int width = bitmapImage.PixelWidth;
                    int height = bitmapImage.PixelHeight;
                    int stride = width * bitmapImage.Format.BitsPerPixel;
                    byte[] bits = new byte[stride * height];
                    bitmapImage.CopyPixels(bits, stride, 0);
                    // Keeps pixel size and format but relabels the DPI, so a 200-pixel-wide image
                    // at 192 DPI grows from 100 to 200 units wide on screen.
                    BitmapSource bitmapOfImage = BitmapSource.Create(width, height, dpiOfImage, dpiOfImage, bitmapImage.Format, null, bits, stride);
                    return bitmapOfImage;
                }
                catch
                {
                    // Any failure in copying or creating the bitmap gives null instead of an
                    // exception.
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static void LoadBackgroundImage(System.Windows.Controls.Image imgbackground, string path)
        {
            // Cleared first so that a missing file or a failed load leaves the image empty rather
            // than showing the previous picture.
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
        }

        public static BitmapSource CropTheImage(System.Windows.Media.ImageSource img, System.Drawing.Rectangle selection)
        {
            // The GDI copy made by ImageWpfToGDI is disposed inside the inner overload, and the
            // cropped bitmap is disposed here once converted back.
            using (System.Drawing.Bitmap bmpCrop = RzViewHelper.CropTheImage(ImageWpfToGDI(img), selection))
            {
                return ImageToBitmapSource(bmpCrop);
            }
        }

        public static System.Drawing.Bitmap CropTheImage(System.Drawing.Image image, System.Drawing.Rectangle selection)
        {
            System.Drawing.Bitmap bmp = image as System.Drawing.Bitmap;
            if (bmp == null)
            {
                return null;
            }
            // Clone copies only the selection rectangle, keeping the source's pixel format.
            System.Drawing.Bitmap bmpCrop = bmp.Clone(selection, bmp.PixelFormat);

            // Takes ownership of the passed image: it is disposed after cropping, so callers must
            // not use it afterwards.
            image.Dispose();

            return bmpCrop;
        }

        public static System.Drawing.Image ImageWpfToGDI(ImageSource img)
        {
            var ms = new MemoryStream();
            BitmapEncoder enc = new BmpBitmapEncoder();
            // BMP is used as a lossless intermediate that System.Drawing can read back.
            enc.Frames.Add(BitmapFrame.Create(img as BitmapSource));
            enc.Save(ms);

            ms.Flush();

            return System.Drawing.Image.FromStream(ms);
        }

        public static System.Windows.Media.Imaging.BitmapSource ImageToBitmapSource(System.Drawing.Bitmap b)
        {
            // GetHbitmap creates a new GDI bitmap handle owned by the caller.
            IntPtr hBitmap = b.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                            hBitmap,
                            IntPtr.Zero,
                            System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(b.Width, b.Height));
            }
            finally
            {
                // The handle is released in finally, so it is freed even when creating the
                // BitmapSource throws.
                RzUiHelper.DeleteObject(hBitmap);
            }
        }
    }
}
