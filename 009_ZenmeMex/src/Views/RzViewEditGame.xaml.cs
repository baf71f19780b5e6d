/*
 * A panel for changing the active game's artwork or deleting the game. Show marks the host busy,
 * resets the change flags and previews the custom image, falling back to the default. Hide clears
 * the busy state and asks the host to refresh artwork only when an image was picked or the custom
 * file was removed. Picking a file only updates the preview: Update writes it to the custom path,
 * and Undo deletes the custom file. Without a host from SetReferenceView, Show and Hide return
 * early.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Logs;
using Localization = Ixtelin.Wpf.Localization;


namespace ZenmeMex.Views
{
    public partial class RzViewEditGame : UserControl, IRzSettings
    {
        /// <summary>
        /// Both paths are copied from the active game in Show. The custom path is where Update
        /// saves the image and also the file that Undo deletes.
        /// </summary>
        string _AvatarPath = "";
        string _CustomAvatarPath = "";


        IRzViewHost _Host;

        /// <summary>
        /// Dirty means a new image was picked; delete means the custom file was removed. Either
        /// flag makes Hide ask the host to refresh game art, and Show resets both.
        /// </summary>
        bool _IsDirtyImage = false;
        bool _IsDeleteImage = false;

        public RzViewEditGame()
        {
            InitializeComponent();
        }

        public void Show()
        {
            GameItem theActiveGame = GetActiveGame();
            if (theActiveGame == null)
            {
                return;
            }

            _Host.SetBusy(true);

            RzViewHelper.AnimateActivateView(this);

            _IsDirtyImage = false;
            _IsDeleteImage = false;
            // Process AllGames
            btnDelete.IsEnabled = !theActiveGame.IsAllGames;            

            _AvatarPath = theActiveGame.DefaultAvatarPath;
            _CustomAvatarPath = theActiveGame.CustomAvatarPath;
            ShowGameArt();


            if (theActiveGame.IsCloudGame)
            {
                cloud.Visibility = Visibility.Visible;
            }
            else
            {
                cloud.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The custom image wins when its file exists. Otherwise the default path is used only if
        /// its file exists, and if neither exists the image is cleared.
        /// </summary>
        private void ShowGameArt()
        {
            string imagepath = _AvatarPath;
            bool isvalidpath = false;

            if (File.Exists(_CustomAvatarPath))
            {
                imagepath = _CustomAvatarPath;
                isvalidpath = true;
            }
            else
            {
                isvalidpath = File.Exists(imagepath);
            }

            if (isvalidpath == true)
            {
                BitmapImage img = RzUiHelper.LoadImage(imagepath);
                imgGameArt.Source = img;
            }
            else
            {
                imgGameArt.Source = null;
            }
        }

        /// <summary>
        /// Close and Cancel both come through here, so a picked but unsaved image still sets the
        /// dirty flag and triggers the host's art refresh.
        /// </summary>
        public void Hide()
        {
            if (_Host == null)
                return;

            if (_IsDirtyImage || _IsDeleteImage)
            {
                _Host.UpdateGameArt();
            }

            _Host.SetBusy(false);

            RzViewHelper.AnimateDeactivateView(this);
        }

        #region IRzView Members

        public void SetReferenceView(IRzView view, IRzViewHost host)
        {
            _Host = host;
        }


        public void UpdateLanguage()
        {
        }


        /// <summary>
        /// Returns null when there is no host, no active id, or the manager has no game with that
        /// id.
        /// </summary>
        public GameItem GetActiveGame()
        {
            if (_Host == null || _Host.ActiveGameId == null)
            {
                return null;
            }
            GameItem theGame = _Host.TheManager.GetGameItem(_Host.ActiveGameId);
            if (theGame == null)
            {
                return null;
            }
            return theGame;
        }
        #endregion



        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {    
            string path = "";
            // An empty result, as when the dialog is cancelled, leaves the preview and flags
            // unchanged.
            string fullpath = RzViewHelper.ShowOpenDialog(path, ".jpg", "Images (*.bmp, *.jpg, *.png)|*.bmp;*.jpg;*.png");
            if (string.IsNullOrEmpty(fullpath) == false)
            {
                // Load the image.
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.UriSource = new Uri(fullpath);
                myBitmapImage.EndInit();

                imgGameArt.Source = myBitmapImage;
                
                // Only the preview changes here; the file is written in btnUpdate_Click.
                _IsDirtyImage = true;
            }
        }


        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (_IsDirtyImage)
            {
                RzUiHelper.SaveAsImage(imgGameArt, _CustomAvatarPath);
            }
            Hide();
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so Undo with no custom image still sets
        /// the delete flag. If deletion throws, the error is logged and the flags and preview stay
        /// as they were.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.IO.File.Delete(_CustomAvatarPath);
                ShowGameArt();
                _IsDeleteImage = true;
                _IsDirtyImage = false;
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("ERROR: Error deleting file: " + _CustomAvatarPath + " : " + ex.Message);
            }
        }

        /// <summary>
        /// On OK the panel hides first, which may refresh the art, and then the host deletes the
        /// game by its active id.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (_Host.ActiveGameId == null)
                return;

            if (RzDialogConfirmation.Execute(_Host.GetWindow(), Localization.LocalizationManager.ResourceManager.GetString("DELETE_GAME"), Localization.LocalizationManager.ResourceManager.GetString("DELETE_GAME_text")) == RzDialogResult.OK)
            {
                Hide();
                _Host.DeleteGame(_Host.ActiveGameId);
            }
        }

    }
}
