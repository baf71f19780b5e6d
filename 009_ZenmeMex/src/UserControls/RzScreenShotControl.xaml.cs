using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ixtelin.Wpf.Localization;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// The picture that is saved or shared: the rendered view under the game title, device and user name.
    /// It lives outside the window, so it lays itself out again after each change.
    /// </summary>
    public partial class RzScreenShotControl : UserControl
    {
        /// <summary>
        /// These are shared by all instances and read at construction and on each relayout.
        /// Changing them later alters the size offered to layout, while Width and Height keep the
        /// values set at construction.
        /// </summary>
        public static double ScreenShotWidth = 800;
        public static double ScreenShotHeight = 520;

        public RzScreenShotControl()
        {
            InitializeComponent();

            Width = ScreenShotWidth;
            Height = ScreenShotHeight;
            txtFiller.Text = RzUiHelper.FillerTextValue;
            txtPoweredBy.Text = LocalizationManager.ResourceManager.GetString("POWERED_BY_IXTELIN");
        }

        public ImageSource RzImage
        {
            get { return imgScreenShot.Source; }
            set
            {
                imgScreenShot.Source = value;
                Relayout();
            }
        }

        public string RzGameTitle
        {
            get { return txtGameTitle.Text; }
            set
            {
                txtGameTitle.Text = value;
                Relayout();
            }
        }

        public string RzDeviceType
        {
            get { return txtDeviceType.Text; }
            set
            {
                txtDeviceType.Text = value;
                Relayout();
            }
        }

        public string RzDeviceName
        {
            get { return txtDeviceName.Text; }
            set
            {
                txtDeviceName.Text = value;
                Relayout();
            }
        }

        public string RzUserName
        {
            get { return txtUserName.Text; }
            set
            {
                txtUserName.Text = value;
                Relayout();
            }
        }

        /// <summary>
        /// Shows or hides the text laid over the picture.
        /// </summary>
        public void ShowTextGrid(bool show)
        {
            TextGrid.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            Relayout();
        }

        /// <summary>
        /// Each setter calls this, so setting five properties runs five layout passes.
        /// </summary>
        private void Relayout()
        {
            // Measure must come before Arrange. Arranging at the origin at the fixed size makes a
            // render of the control match the saved dimensions.
            Size size = new Size(ScreenShotWidth, ScreenShotHeight);
            Measure(size);
            Arrange(new Rect(size));
            UpdateLayout();
        }
    }
}
