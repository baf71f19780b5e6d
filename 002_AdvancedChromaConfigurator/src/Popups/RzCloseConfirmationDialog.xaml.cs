/*
 * Asks the user how to proceed when closing, as a modal window. Execute creates the dialog through
 * the private constructor, attaches it to the owner, resets the stored choice to None and blocks
 * in ShowDialog. Each button handler records its choice and closes the window, and Execute then
 * returns that choice.
 */
using System.Windows;
using System.Windows.Input;


namespace AdvancedChromaConfigurator.Popups
{
    /// <summary>
    /// Interaction logic for RzCloseConfirmationDialog.xaml
    /// </summary>
    public partial class RzCloseConfirmationDialog : Window
    {
        private RzCloseConfirmationResult _DialogResult;


        /// <summary>
        /// Private, so callers can only get an instance through Execute.
        /// </summary>
        private RzCloseConfirmationDialog()
        {
            InitializeComponent();
        }

        public static RzCloseConfirmationResult Execute(Window owner)
        {
            RzCloseConfirmationDialog dlg = new RzCloseConfirmationDialog();
            dlg.Owner = owner;
            dlg._DialogResult = RzCloseConfirmationResult.None;

            // ShowDialog returns only after Close, so the value read next is final and stays None
            // unless a button handler set it.
            dlg.ShowDialog();

            return dlg._DialogResult;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            this._DialogResult = RzCloseConfirmationResult.Apply;
            this.Close();
        }


        private void btnDoNotApply_Click(object sender, RoutedEventArgs e)
        {
            this._DialogResult = RzCloseConfirmationResult.DoNotApply;
            this.Close();
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this._DialogResult = RzCloseConfirmationResult.Cancel;
            this.Close();
        }


        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove runs only for the left button, which WPF requires to be pressed during
                // the call.
                this.DragMove();
            }
        }
    }
}
