/*
 * A dialog-like view for adding one game by its program file. SetReferenceView must give it a host
 * first, or Show and Hide do nothing. Show clears the path, marks the host busy and animates the
 * view in. Browse or typing fills the path, and Add stays enabled only while that path names an
 * existing file. Add hides the view and then passes the path to the host.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Wpf.Localization;

namespace ZenmeMex.Views
{
    /// <summary>
    /// Adds a game to the list: the user picks the game's program file and the host adds it.
    /// </summary>
    public partial class RzViewAddGames : UserControl, IRzSettings
    {
        private IRzViewHost _Host;

        public RzViewAddGames()
        {
            InitializeComponent();
        }

        #region IRzSettings

        public void Show()
        {
            if (_Host == null)
            {
                return;
            }

            UpdateLanguage();
            // A path from an earlier use is cleared. File.Exists returns false for an empty
            // string, so Add is disabled again whenever the change handler runs.
            txtGamePath.Text = "";

            _Host.SetBusy(true);
            RzViewHelper.AnimateActivateView(this);
        }

        public void Hide()
        {
            if (_Host == null)
            {
                return;
            }

            _Host.SetBusy(false);
            RzViewHelper.AnimateDeactivateView(this);
        }

        public void SetReferenceView(IRzView view, IRzViewHost host)
        {
            _Host = host;
        }

        public void UpdateLanguage()
        {
            txtTitle.Text = LocalizationManager.ResourceManager.GetString("ADD_GAMES");
            btnBrowse.Content = LocalizationManager.ResourceManager.GetString("BROWSE");
            btnAdd.Content = LocalizationManager.ResourceManager.GetString("ADD");
            btnCancel.Content = LocalizationManager.ResourceManager.GetString("CANCEL");
        }

        #endregion

        #region Event handlers

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty result means the dialog was cancelled, and the path box is left
            // unchanged.
            string filename = RzViewHelper.ShowOpenDialog("", ".exe", "Programs (*.exe)|*.exe");
            if (!string.IsNullOrEmpty(filename))
            {
                txtGamePath.Text = filename;
            }
        }

        private void txtGamePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The check runs again on every text change, so a typed path enables Add only once it
            // names an existing file.
            btnAdd.IsEnabled = File.Exists(txtGamePath.Text);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The path is read before Hide, and Hide clears the host's busy state before the game
            // is added.
            string filepath = txtGamePath.Text;
            Hide();
            // The file is checked again at click time, so the host is only handed a path that
            // exists at that moment.
            if (File.Exists(filepath))
            {
                _Host.AddGame(filepath);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        #endregion
    }
}
