using System.Collections.Generic;
using System.Windows;
using Ixtelin.DataTracking.FrontEnd;
using ZenmeMex.Views;
using Ixtelin.DataTracking.Common;
using System;
using Ixtelin.DataTracking.Logs;


namespace ZenmeMex
{
    /// <summary>
    /// Holds one ProductImage per file path and relays each image's state changes to its device
    /// descriptor and to OnProductBitmapStateChanged.
    /// </summary>
    public class RzProductImageManager
    {
        public event EventHandler OnProductBitmapStateChanged;
        private IRzViewHost _Host;
        private Dictionary<string, ProductImage> _SupportedProductImages = new Dictionary<string, ProductImage>();

        /// <summary>
        /// Keeps the host that owns the product images
        /// </summary>
        /// <param name="host"></param>
        public RzProductImageManager(IRzViewHost host)
        {
            _Host = host;
        }
        
        /// <summary>
        /// Registers the image of a device, or retries an already known one,
        /// and copies its status back to the image details
        /// </summary>
        /// <param name="imgdetails"></param>
        /// <param name="imgtype"></param>
        /// <param name="dd"></param>
        private void AddImage(DeviceImageDetails imgdetails, RzImageType imgtype, DeviceDescriptor dd)
        {
            // zero length string means there is no image to load
            if (imgdetails == null || string.IsNullOrEmpty(imgdetails.imgPath))
            {
                return;
            }
            // Entries are keyed by path. A second device with the same path reuses the first
            // ProductImage, whose dd stays the first device, so later state changes update only
            // that device.
            if (this._SupportedProductImages.ContainsKey(imgdetails.imgPath))
            {
                ProductImage pi = this._SupportedProductImages[imgdetails.imgPath];
                pi.RetryIfNeeded();
                imgdetails.imgStatus = pi.Status;
            }
            else
            {
                ProductImage pi = new ProductImage(imgtype);
                pi.dd = dd;
                // The handler is attached before ImagefilePath is set, so a state change raised
                // while the path is applied is still caught.
                pi.OnStateChanged += OnProductImageStateChange;
                pi.ImagefilePath = imgdetails.imgPath;
                // This is the status right after setup. Later changes reach the device through
                // OnProductImageStateChange.
                imgdetails.imgStatus = pi.Status;
                this._SupportedProductImages.Add(imgdetails.imgPath, pi);
            }
            // Any status other than Succeeded is logged, including one still pending.
            if (imgdetails.imgStatus != RzImageStatus.Succeeded)
            {
                ZallaRio.WriteLine(DateTime.Now, "ProductImageManager image status [failed or unknown] " + imgdetails.imgPath);
            }
        }

        public void GetProductImages(DeviceDescriptor dd)
        {
            // Each path that is null or empty is skipped, but dd itself must not be null.
            this.AddImage(dd.ThumbPath, RzImageType.selector, dd);
            this.AddImage(dd.ImagePath, RzImageType.Parent, dd);
            this.AddImage(dd.LayoutXMLPath, RzImageType.LayoutXML, dd);
            this.AddImage(dd.PropertyXMLPath, RzImageType.PropertyXML, dd);
        }
        /// <summary>
        /// A product image has updated its state
        /// copy the state to the matching image of its device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProductImageStateChange(object sender, EventArgs e)
        {
            ProductImage pi = sender as ProductImage;
            // Senders that are not a ProductImage are ignored.
            if (pi != null)
            {
                ZallaRio.WriteLine("Image Update [" + pi.Status.ToString() + "]"  + pi.ImagefilePath);
                switch (pi.Imagetype)
                {
                    case RzImageType.Parent:
                        pi.dd.ImagePath.imgStatus = pi.Status;
                        break;
                    case RzImageType.selector:
                        pi.dd.ThumbPath.imgStatus = pi.Status;
                        break;
                    case RzImageType.LayoutXML:
                        pi.dd.LayoutXMLPath.imgStatus = pi.Status;
                        break;
                    case RzImageType.PropertyXML:
                        pi.dd.PropertyXMLPath.imgStatus = pi.Status;
                        break;
                }


                if (OnProductBitmapStateChanged != null)
                {
                    // The ProductImage is passed on as the sender, not this manager.
                    OnProductBitmapStateChanged(sender, e);
                }


            }
        }
    }
}
