using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixtelin.DataTracking.Common;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// One game in the game list: its art, icon and title; a click selects it.
    /// </summary>
    public partial class RzGameSelectorItemControl : UserControl, IGameDbMonitor
    {
        public enum RzGameSelectorMode
        {
            Normal = 0,
            Active = 1,
            LastMode = 2,
        }

        /// <summary>
        /// Icon of the "All Games" item when it has no avatar of its own.
        /// </summary>
        public static string AllGamesIconCachePath = "";

        private RzGameSelectorMode _Mode = RzGameSelectorMode.Normal;
        private string _GameIconPath = "";
        private string _GameArtPath = "";

        public RzGameSelectorItemControl()
        {
            InitializeComponent();
        }

        public event EventHandler Click;

        #region Properties

        public string Title
        {
            get { return txtTitle.Text; }
            set { txtTitle.Text = value; }
        }

        public GameIdentifier GameId { get; set; }

        public bool HasGameData { get; set; }

        public int OrderIndex { get; set; }

        public bool IsAllGames { get; set; }

        /// <summary>
        /// Active shows the selection frame; Normal and LastMode (the item that was active before) do not.
        /// </summary>
        public RzGameSelectorMode Mode
        {
            get { return _Mode; }
            set
            {
                _Mode = value;
                borderSelection.BorderBrush = (_Mode == RzGameSelectorMode.Active) ? Brushes.LimeGreen : Brushes.Transparent;
            }
        }

        public string GameIconPath
        {
            get { return _GameIconPath; }
            set
            {
                _GameIconPath = value;
                string path = _GameIconPath;
                // The fallback applies only to the All Games item and is checked when the path is
                // set, so IsAllGames must be set first. The stored path keeps the given value, not
                // the fallback.
                if (IsAllGames && !File.Exists(path))
                {
                    path = AllGamesIconCachePath;
                }
                imgGameIcon.Source = RzUiHelper.LoadImage(path);
            }
        }

        public string GameArtPath
        {
            get { return _GameArtPath; }
            set
            {
                _GameArtPath = value;
                UpdateGameArt();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Loads the game art again from its file.
        /// </summary>
        public void UpdateGameArt()
        {
            // This reloads even when the path is unchanged, so a file rewritten on disk shows its
            // new content.
            imgGameArt.Source = RzUiHelper.LoadImage(_GameArtPath);
        }

        /// <summary>
        /// The game database has downloaded the game's art.
        /// </summary>
        public void OnItemDownloadCompleted(string guid, string avatar, string background)
        {
            // An empty avatar path keeps the current art.
            if (!String.IsNullOrEmpty(avatar))
            {
                GameArtPath = avatar;
            }
        }

        #endregion

        /// <summary>
        /// Fires on release alone, so a press begun elsewhere and released here also counts as a
        /// click.
        /// </summary>
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Click != null)
            {
                Click(this, new EventArgs());
            }
        }
    }
}
