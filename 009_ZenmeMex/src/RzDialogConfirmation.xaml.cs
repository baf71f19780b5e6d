using System.Windows;
using System.Windows.Input;

namespace ZenmeMex
{
    /// <summary>
    /// Interaction logic for RzDialogConfirmation.xaml: asks the user to confirm an action.
    /// </summary>
    public partial class RzDialogConfirmation : Window
    {
        private RzDialogResult _DialogResult;

        /// <summary>
        /// Shows the question over the owner window; OK when the user confirms, else Cancel.
        /// </summary>
        public static RzDialogResult Execute(Window owner, string title, string message)
        {
            RzDialogConfirmation dialog = new RzDialogConfirmation();
            dialog.Owner = owner;
            // Cancel is preset so that closing the window any way other than OK reports Cancel.
            dialog._DialogResult = RzDialogResult.Cancel;
            dialog.txtTitle.Text = title;
            dialog.txtMessage.Text = message;
            // ShowDialog blocks until the window closes; each button stores its result before
            // calling Close.
            dialog.ShowDialog();
            return dialog._DialogResult;
        }

        public RzDialogConfirmation()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this._DialogResult = RzDialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this._DialogResult = RzDialogResult.Cancel;
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, hence the button check.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}
