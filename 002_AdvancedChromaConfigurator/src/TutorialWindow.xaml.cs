/*
 * Runs a six-page tutorial overlay that is sized and placed over its owner window. The field
 * pageNum holds the current page: clicking the background advances it, and clicking a numbered
 * step ellipse jumps to that page. Each page change first calls resetAll to hide all pages and
 * step backgrounds and to clear the lime highlights. showPage then reveals the requested page and
 * highlights its step dot, and page 7 closes the window. Step ellipses map to pages by the last
 * character of their name, so step1 through step6 select pages 1 through 6.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using AdvancedChromaConfigurator.DevicePanels;
using System.Windows.Controls.Primitives;
namespace AdvancedChromaConfigurator
{
    /// <summary>
    /// Interaction logic for TutorialWindow.xaml
    /// </summary>
    public partial class TutorialWindow : Window
    {
        /// <summary>
        /// Current page number, starting at 1 for the first page; background clicks increment it
        /// and step clicks overwrite it.
        /// </summary>
        int pageNum = 1;
        public TutorialWindow()
        {
            this.InitializeComponent();       
        }

        /// <summary>
        /// Places the tutorial exactly over the host window using the host's Width and Height, and
        /// makes the host its owner.
        /// </summary>
        public void SetUp(Window HostWnd, RzKeyboardPanel KeyboardPanel)
        {
            this.Owner = HostWnd;
            this.Left = HostWnd.Left;
            this.Top = HostWnd.Top;
            this.Width = HostWnd.Width;
            this.Height = HostWnd.Height;
        }

        /// <summary>
        /// Covers the host using its rendered ActualWidth and ActualHeight, then lines up the
        /// tutorial layout with it: the top rows of pages 2, 4, 5 and 6 get splitheight, and the
        /// apply description panel's right margin becomes half of marginright while its other sides
        /// are kept.
        /// </summary>
        public void SetUp(Window HostWnd, double splitheight, double marginright)
        {
            this.Owner = HostWnd;
            this.Left = HostWnd.Left;
            this.Top = HostWnd.Top;
            this.Width = HostWnd.ActualWidth;
            this.Height = HostWnd.ActualHeight;

            Page2TopRow.Height = new GridLength(splitheight);
            Page4TopRow.Height = new GridLength(splitheight);
            Page5TopRow.Height = new GridLength(splitheight);
            Page6TopRow.Height = new GridLength(splitheight);

            var rightmargin = pnlApplyDescription.Margin;
            pnlApplyDescription.Margin = new Thickness(rightmargin.Left, rightmargin.Top, marginright / 2, rightmargin.Bottom);
        }
        private void btnDismiss_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void background_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Advancing past page 6 makes pageNum 7, which showPage handles by closing the window.
            pageNum++;
            // Hiding everything first leaves only the new page and its step visible.
            resetAll();
            showPage(pageNum);
        }

        private void stepShow_MouseEnter(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = (Ellipse)sender;
            int index = getIndex(sender);

            // Hovering the current page's dot keeps it lime; any other dot turns white until
            // MouseLeave.
            if (index == pageNum)
            {
                ellipse.Fill = new SolidColorBrush(Colors.Lime);
            }
            else
            {
                ellipse.Fill = new SolidColorBrush(Colors.White);
            }
        }
        private void stepShow_MouseLeave(object sender, MouseEventArgs e)
        {
            Ellipse ellipse = (Ellipse)sender;
            int index = getIndex(sender);

            // Only non-current dots go back to the border brush, so the current page keeps its
            // lime highlight when the hover ends.
            if (index != pageNum)
            {
                ellipse.Fill = (SolidColorBrush)this.FindResource("solidWindowBorder");
            }

        }

        private void stepShow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            resetAll();
            Ellipse ellipse = (Ellipse)sender;
            // Same last-character parse as getIndex; a click on step4 gives 4.
            int num = (int)Char.GetNumericValue(ellipse.Name.Last());
            showPage(num);
            // Stored after showPage so that later background clicks continue from the chosen page.
            pageNum = num;
        }
        /// <summary>
        /// The parameter shadows the field, so this only displays a page and never changes pageNum.
        /// A number outside 1 to 7 matches no case and leaves everything hidden after resetAll.
        /// </summary>
        private void showPage(int pageNum)
        {
            switch (pageNum)
            {
                case 1:
                    page1.Visibility = Visibility.Visible;
                    step1BG.Visibility = Visibility.Visible;
                    step1.Fill = new SolidColorBrush(Colors.Lime);
                    break;
                case 2:
                    page2.Visibility = Visibility.Visible;
                    step2BG.Visibility = Visibility.Visible;
                    step2.Fill = new SolidColorBrush(Colors.Lime);
                    break;
                case 3:
                    page3.Visibility = Visibility.Visible;
                    step3BG.Visibility = Visibility.Visible;
                    step3.Fill = new SolidColorBrush(Colors.Lime);
                    break;
                case 4:
                    page4.Visibility = Visibility.Visible;
                    step4BG.Visibility = Visibility.Visible;
                    step4.Fill = new SolidColorBrush(Colors.Lime);
                    break;
                case 5:
                    page5.Visibility = Visibility.Visible;
                    step5BG.Visibility = Visibility.Visible;
                    step5.Fill = new SolidColorBrush(Colors.Lime);
                    break;
                case 6:
                    page6.Visibility = Visibility.Visible;
                    step6BG.Visibility = Visibility.Visible;
                    step6.Fill = new SolidColorBrush(Colors.Lime);
                    break;
                case 7:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Returns every page, step background and step dot to the unselected state; FindResource
        /// throws if solidWindowBorder is not found in the resource lookup.
        /// </summary>
        private void resetAll()
        {
            page1.Visibility = Visibility.Hidden;
            page2.Visibility = Visibility.Hidden;
            page3.Visibility = Visibility.Hidden;
            page4.Visibility = Visibility.Hidden;
            page5.Visibility = Visibility.Hidden;
            page6.Visibility = Visibility.Hidden;
            step1BG.Visibility = Visibility.Hidden;
            step2BG.Visibility = Visibility.Hidden;
            step3BG.Visibility = Visibility.Hidden;
            step4BG.Visibility = Visibility.Hidden;
            step5BG.Visibility = Visibility.Hidden;
            step6BG.Visibility = Visibility.Hidden;
            step1.Fill = (SolidColorBrush)this.FindResource("solidWindowBorder");
            step2.Fill = (SolidColorBrush)this.FindResource("solidWindowBorder");
            step3.Fill = (SolidColorBrush)this.FindResource("solidWindowBorder");
            step4.Fill = (SolidColorBrush)this.FindResource("solidWindowBorder");
            step5.Fill = (SolidColorBrush)this.FindResource("solidWindowBorder");
            step6.Fill = (SolidColorBrush)this.FindResource("solidWindowBorder");
        }
        private int getIndex(Object sender)
        {
            Ellipse ellipse =  (Ellipse)sender;
            // Char.GetNumericValue returns -1 for a non-digit, so a name that doesn't end in a
            // digit yields -1, which never equals a page number.
            int index = (int)Char.GetNumericValue(ellipse.Name.Last());
            return index;
        }
    }
}
