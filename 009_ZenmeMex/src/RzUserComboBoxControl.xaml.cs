/*
 * Combo box with an avatar picture and a colored status marker, exposing the inner combo box's
 * selection and items as its own members. Setting AvatarUrlPath starts loading a new BitmapImage,
 * and only a completed download swaps the default picture for the user's. The control's
 * SelectionChanged event passes on the inner combo box's events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixtelin.DataTracking.Common;

namespace ZenmeMex
{
    /// <summary>
    /// Interaction logic for RzUserComboBoxControl.xaml
    /// </summary>
    public partial class RzUserComboBoxControl : UserControl
    {
        public RzUserComboBoxControl() : base() 
        { 
            // The control is set as its own DataContext before InitializeComponent, so any
            // bindings in the markup resolve against this control's properties.
            this.DataContext = this;
            InitializeComponent(); 

            _AvatarImage.DownloadCompleted += new EventHandler(avatarImage_DownloadCompleted);
            _AvatarImage.DownloadFailed += new EventHandler<System.Windows.Media.ExceptionEventArgs>(avatarImage_DownloadFailed);
        }

        private string _Text;
        [System.ComponentModel.Browsable(true)]
        public string Text { get { return _Text; } set { _Text = value;} }

        private BitmapImage _AvatarImage = new BitmapImage();
        private string _AvatarUrlPath;
        public string AvatarUrlPath { get { return _AvatarUrlPath; } set { this.SetAvatarUrlPath(value); } }

        /// <summary>
        /// Null or empty values are ignored, which keeps the current avatar. The handlers move from
        /// the old image to a new one, so a late result from an earlier URL no longer reaches them.
        /// The path is stored before parsing, and Uri accepts only an absolute address.
        /// </summary>
        void SetAvatarUrlPath(string value)
        {
            if (String.IsNullOrEmpty(value)) return;

            this._AvatarUrlPath = value;

            this._AvatarImage.DownloadCompleted -= new EventHandler(avatarImage_DownloadCompleted);
            this._AvatarImage.DownloadFailed -= new EventHandler<System.Windows.Media.ExceptionEventArgs>(avatarImage_DownloadFailed);
            this._AvatarImage = new BitmapImage();
            this._AvatarImage.DownloadCompleted += new EventHandler(avatarImage_DownloadCompleted);
            this._AvatarImage.DownloadFailed += new EventHandler<System.Windows.Media.ExceptionEventArgs>(avatarImage_DownloadFailed);

            this._AvatarImage.BeginInit();
            this._AvatarImage.UriSource = new Uri(this._AvatarUrlPath);
            this._AvatarImage.EndInit();
        }

        /// <summary>
        /// Shows the loaded picture in imgUser and hides imgDefault; a failed download leaves both
        /// as they were.
        /// </summary>
        void avatarImage_DownloadCompleted(object sender, EventArgs e)
        {
            if (this._AvatarImage == null)
            {
                return;
            }

            this.imgUser.Source = this._AvatarImage;
            this.imgUser.Visibility = System.Windows.Visibility.Visible;
            this.imgDefault.Visibility = System.Windows.Visibility.Hidden;
        }

        void avatarImage_DownloadFailed(object sender, EventArgs e)
        {
            //NOTE: Keep default image, hide user image, no matter what
        }

        public enum AvatarIndicator
        {
            Online,
            Offline,
            None
        }
        AvatarIndicator _Indicator = AvatarIndicator.None;
        [System.ComponentModel.Browsable(true)]
        public AvatarIndicator Indicator 
        {
            get { return _Indicator; }
            set 
            {
                this._Indicator = value;
                // Sets rectIndicator's fill from the indicator: None gives black, Offline dark red
                // and Online lime.
                switch (this._Indicator)
                {
                    case AvatarIndicator.None: this.rectIndicator.Fill = Brushes.Black; break;
                    case AvatarIndicator.Offline: this.rectIndicator.Fill = Brushes.DarkRed; break;
                    case AvatarIndicator.Online: this.rectIndicator.Fill = Brushes.Lime; break;
                 }
            } 
        }

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Returns null when nothing is selected or when the selected entry is not a ComboBoxItem.
        /// </summary>
        public ComboBoxItem SelectedItem { get { return cmbUserOptions.SelectedItem as ComboBoxItem; } set { this.cmbUserOptions.SelectedItem = value; } }
        public int SelectedIndex { get { return cmbUserOptions.SelectedIndex; } set { this.cmbUserOptions.SelectedIndex = value; } }
        public ItemCollection Items { get { return this.cmbUserOptions.Items; } }

        /// <summary>
        /// Re-raises the inner combo box's event with its original sender and arguments.
        /// </summary>
        private void cmbUserOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(sender, e);
            }
        }
    }
}
