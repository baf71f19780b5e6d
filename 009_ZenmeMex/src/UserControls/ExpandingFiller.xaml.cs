/*
 * Shows a filler made of two rectangles whose width is set by FillerWidth. Expand grows rectMain
 * to FillerWidth over 100 ms and shows rectBackup once that animation ends. Collapse hides
 * rectBackup at once and shrinks rectMain to zero over 150 ms. When not animating, both methods
 * only switch the rectangles' visibility.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for ExpandingFiller.xaml
    /// </summary>
    public partial class ExpandingFiller : UserControl
    {
        double _FillerWidth;
        [Browsable(true)]
        public double FillerWidth
        {
            get
            {
                return _FillerWidth;
            }
            set
            {
                _FillerWidth = value;
                // Writes both widths directly; while an animation holds rectMain's width, WPF
                // shows the animated value over this local one.
                rectBackup.Width = value;
                rectMain.Width = value;
            }
        }

        public ExpandingFiller()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public void Expand(bool animate)
        {
            if (animate)
            {
                rectMain.Visibility = Visibility.Visible;
                // Only the end value is given, so the animation starts from rectMain's current
                // width; after an animated collapse it grows from 0 to FillerWidth.
                DoubleAnimation daMain = new DoubleAnimation(_FillerWidth, TimeSpan.FromMilliseconds(100));
                daMain.Completed += new EventHandler((object sender, EventArgs e) =>
                {
                    // rectBackup appears only once rectMain has reached full width.
                    rectBackup.Visibility = Visibility.Visible;
                });
                rectMain.BeginAnimation(Rectangle.WidthProperty, daMain);
            }
            else
            {
                rectBackup.Visibility = Visibility.Visible;
                rectMain.Visibility = Visibility.Visible;
            }
        }

        public void Collapse(bool animate)
        {
            if (animate)
            {
                rectMain.Visibility = Visibility.Visible;
                // Shrinks from the current width to 0 while rectMain stays Visible, so it ends at
                // zero width instead of being hidden.
                DoubleAnimation daMain = new DoubleAnimation(0, TimeSpan.FromMilliseconds(150));
                daMain.Completed += new EventHandler((object sender, EventArgs e) =>
                {
                });
                // rectBackup is hidden at the start of the collapse and does not wait for the
                // animation.
                rectBackup.Visibility = Visibility.Collapsed;
                rectMain.BeginAnimation(Rectangle.WidthProperty, daMain);
            }
            else
            {
                rectMain.Visibility = Visibility.Collapsed;
                rectBackup.Visibility = Visibility.Collapsed;
            }
        }
    }
}
