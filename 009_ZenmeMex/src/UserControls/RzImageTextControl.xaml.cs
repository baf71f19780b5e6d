/*
 * Shows a game title and, when a path is given, loads the game's icon from that path into the
 * control's image, placing a white fill behind it. Load errors are logged rather than raised to
 * the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixtelin.DataTracking.Logs;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for RzImageTextControl.xaml
    /// </summary>
    public partial class RzImageTextControl : UserControl
    {
        public RzImageTextControl()
        {
            InitializeComponent();
            Background = Brushes.Transparent;
            // Leaves 8 units of space on the left and bottom of each item.
            Margin = new Thickness(8, 0, 0, 8);
        }

        [System.ComponentModel.Browsable(true)]
        public string GameTitle
        {
            get { return txtGameTitle.Text; }
            set { txtGameTitle.Text = value; }
        }
        string _GameIconPath = "";
        public string GameIconPath
        {
            get { return _GameIconPath; }
            set
            {
                _GameIconPath = value;
                ShowGameIcon();
            }
        }

        private void ShowGameIcon()
        {
            // A null or blank path returns early, keeping any previously shown icon and box fill.
            if (string.IsNullOrWhiteSpace(_GameIconPath))
            {
                return;
            }
            // The fill is applied before loading, so the box turns white even when the icon later
            // fails to load.
            rectBox.Fill = Brushes.White;
            // Check exe path
            try
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(_GameIconPath);
                // OnLoad decodes the whole image during EndInit, so the file is not held open
                // after this call.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
                // An image with no pixel width is not assigned, keeping the previous icon.
                if (bi.PixelWidth > 0)
                {
                    imgMain.Source = bi;
                }
            }
            catch (Exception err)
            {
                // Errors from the Uri constructor or from decoding end up here and are logged, not
                // thrown.
                ZallaRio.WriteLine("WARNING: Could not load game icon: " + _GameIconPath + " : " + err.Message);
            }
        }
    }
}
