/*
 * Shows a modal, draggable dialog that collects publish text under a given title and reports how
 * it was closed. Execute builds the dialog and resets its result to None. It then blocks in
 * ShowDialog until a button handler records OK or Cancel and closes the window, and finally
 * returns that result with the text box contents.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenmeMex
{
    public struct RzPublishDialogResult
    {
        public RzDialogResult Result;
        public string Text;
        public RzPublishDialogResult(RzDialogResult result, string text)
        {
            this.Result = result;
            this.Text = text;
        }
    }
    /// <summary>
    /// Interaction logic for RzDialogPublish.xaml
    /// </summary>
    public partial class RzDialogPublish : Window
    {
        private RzDialogResult _DialogResult;
        public static RzPublishDialogResult Execute(Window owner, string title)
        {
            RzDialogPublish dialog = new RzDialogPublish();
            dialog.Owner = owner;
            // Closing the window any other way leaves None, so callers can tell a dismissal apart
            // from OK or Cancel.
            dialog._DialogResult = RzDialogResult.None;
            dialog.txtTitle.Text = title;
            dialog.ShowDialog();
            // The text is returned on every outcome, Cancel included, so Result decides whether it
            // should be used.
            return new RzPublishDialogResult(dialog._DialogResult, dialog.txtPublishText.Text);
        }
        public RzDialogPublish()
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
            // Only left-button presses start a drag, since DragMove requires the left button to be
            // down.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}
