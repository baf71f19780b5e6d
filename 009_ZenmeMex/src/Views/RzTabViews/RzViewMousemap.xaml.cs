/*
 * Mouse-movement heatmap tab. It takes the history period from the header, asks the host's manager
 * for a map and the factory for a generator, and shows the generator's output images once its
 * progress reaches 100. Progress reports arrive through the factory's OnProgress event and go to
 * ShowMapBasedOnProgress, which switches between the loading overlay, the no-data panel and the
 * finished images. A negative progress counts as a cancel, and progress reports are ignored while
 * the view is inactive. Opacity, color and crop rectangle are read from the game's settings when a
 * map is shown and written back by UpdateGameSettings.
 */
namespace ZenmeMex.Views {
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using System.ComponentModel; // for BrowsableAttribute
  using System.Windows.Interop;

  using Ixtelin.Wpf.Localization;
  using Ixtelin.DataTracking.Common;
  using Ixtelin.DataTracking.Common.Utils;
  using Ixtelin.DataTracking.Logs;
  using Ixtelin.Sharing.UI;

  /// <summary>
  /// Interaction logic for RzViewMousemap.xaml
  /// </summary>
  public partial class RzViewMousemap : RzMapTabViewBase {
    /// <summary>
    /// One factory per view; the constructor subscribes to its progress event and SetReferenceView
    /// hands it the host.
    /// </summary>
    private RzMouseMapFactory _Factory = new RzMouseMapFactory();

    #region Class Methods

    public RzViewMousemap() {
      InitializeComponent();

      // Assign a default color for the background
      // This will also be useful to capture clicks when we do not have any other background visible.
      Background = Brushes.Transparent;

      // The device selector for the mousemap page is always disabled
      // since the mouse is the only device we would monitor for on this page.
      rzHeader.RzDeviceSelector.IsEnabled = false;

      // Progress reported by the factory's generators is routed to the same handler that direct
      // calls use.
      _Factory.OnProgress += OnProgressLoadingMap;
    }

    public override void SetReferenceView(IRzViewHost host) {
      base.SetReferenceView(host);

      _Factory.Initialize(host);
    }

    public override void OnGameSelected() {
      // Ignored while the tab is hidden; ActivateView repopulates the history and reloads the map
      // when the tab is shown again.
      if (_IsActive == false) return;
      PopulateHistory(rzHeader, true);

      ShowGameMap();
    }

    public override void UpdateScreenShot() {
      GameItem ag = GetActiveGame();
      if (ag == null) return;

      // Layout is flushed first so the cached screenshot reflects the images that were just
      // assigned.
      gridMaps.UpdateLayout();
      imgMap.UpdateLayout();
      imgHover.UpdateLayout();

      RzUiHelper.UpdateScreenShotCache(gridContents, ag.DisplayName.ToUpper(), LocalizationManager.ResourceManager.GetString("HEATMAPS"), LocalizationManager.ResourceManager.GetString("MOUSE_MOVEMENT"));
    }

    public override void Refresh() {
    }

    /// <summary>
    /// Resets to the empty state: both map images and the background are cleared, and the default
    /// placeholder is shown until a real background arrives (see imgBackground_SourceUpdated).
    /// </summary>
    public override void Clear() {
      imgMap.Source = null;
      imgHover.Source = null;
      imgDefault.Visibility = Visibility.Visible;
      imgBackground.Source = null;
    }

    public override void ActivateView(bool active) {
      // The flag must be set before ShowGameMap, because ShowMapBasedOnProgress returns early
      // while _IsActive is false.
      _IsActive = active;

      if (active) {
        RzViewHelper.AnimateActivateViewTab(this, false);
        PopulateHistory(rzHeader, true);
        ShowGameMap();
      }
    }

    public override void Share(RzSharingTypes sharetype) {
      // Any non-default share type first refreshes the cached screenshot.
      if (sharetype != default(RzSharingTypes)) {
        UpdateScreenShot();
      }

      switch (sharetype) {
      case Ixtelin.Sharing.UI.RzSharingTypes.File:
          UpdateScreenShot();
          RzViewHelper.ShareToFile(GetActiveGame(), FileDefinitions.MOUSEMOVEMENTSUFFIX);
        break;
      // The social network cases differ only in the publish title key; the uploading, success and
      // failure texts are all formatted with the current game name.
      case Ixtelin.Sharing.UI.RzSharingTypes.Facebook:
          RzViewHelper.ShareToSocialMedia(_Host, sharetype, LocalizationManager.ResourceManager.GetString("PUBLISH_TO_FACEBOOK_nc"), string.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_MOUSEMOVE_text"), _GameName), string.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_MOUSEMOVE_text"), _GameName), string.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_MOUSEMOVE_text"), _GameName));
        break;
      case Ixtelin.Sharing.UI.RzSharingTypes.Twitter:
          RzViewHelper.ShareToSocialMedia(_Host, sharetype, LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TWITTER_nc"), string.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_MOUSEMOVE_text"), _GameName), string.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_MOUSEMOVE_text"), _GameName), string.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_MOUSEMOVE_text"), _GameName));
          break;
      case Ixtelin.Sharing.UI.RzSharingTypes.SinaWeibo:
          RzViewHelper.ShareToSocialMedia(_Host, sharetype, LocalizationManager.ResourceManager.GetString("PUBLISH_TO_SINAWEIBO_nc"), string.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_MOUSEMOVE_text"), _GameName), string.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_MOUSEMOVE_text"), _GameName), string.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_MOUSEMOVE_text"), _GameName));
          break;
      case Ixtelin.Sharing.UI.RzSharingTypes.TencentWeibo:
          RzViewHelper.ShareToSocialMedia(_Host, sharetype, LocalizationManager.ResourceManager.GetString("PUBLISH_TO_TENCENT_nc"), string.Format(LocalizationManager.ResourceManager.GetString("POST_UPLOADING_MOUSEMOVE_text"), _GameName), string.Format(LocalizationManager.ResourceManager.GetString("POST_SUCCEEDED_MOUSEMOVE_text"), _GameName), string.Format(LocalizationManager.ResourceManager.GetString("POST_FAILED_MOUSEMOVE_text"), _GameName));
          break;
      }
    }

    public override void CancelAllProcessing() {
      _Factory.CancelAllProcessing();
    }

    /// <summary>
    /// Writes the current view state into the active game's settings: the opacity from gridMaps,
    /// the map color value and the four crop rectangle fields, and then saves them.
    /// </summary>
    public override void UpdateGameSettings() {
      GameItem game = GetActiveGame();
      if (game == null) {
        return;
      }

      // Save the current game settings
      game.GameSettings.MouseMapOpacity = gridMaps.Opacity;
      game.GameSettings.MouseMapColor = _MapColorValue;
      game.GameSettings.cropRect.left = clipping_rect.Left;
      game.GameSettings.cropRect.top = clipping_rect.Top;
      game.GameSettings.cropRect.width = clipping_rect.Width;
      game.GameSettings.cropRect.height = clipping_rect.Height;

      game.SaveSettings();
    }

    public override void HandleFileChanges() {
      // Has the factory rescan after a file change, and then Reload regenerates the map that is
      // currently shown.
      _Factory.ScanForDirtyMaps();
      Reload();
    }

    public override void UpdateLanguage() {
      base.UpdateLanguage();
      PopulateHistory(rzHeader, true);
    }

    public override void SetDemoMode(bool isdemo) {
      EnableHeader(!isdemo, rzHeader);
    }

    private void ShowGameMap() {
      Clear();
      // Sharing stays off until a finished map with data turns it back on in
      // ShowMapBasedOnProgress.
      _Host.EnableSharing(false);

      GameItem game = GetActiveGame();
      if (game == null) {
        HideLoadingProgress();
        return;
      }

      NoDataGrid.Visibility = Visibility.Collapsed;
      // NoDataGrid has just been collapsed, so this enables the edit button; the same expression
      // is evaluated again whenever the no-data panel is shown.
      btnEdit.IsEnabled = (NoDataGrid.Visibility != Visibility.Visible);

      // Set the values for the UI elements here since we want to keep the values
      // till the file is done generating!
      gridMaps.Opacity = game.GameSettings.MouseMapOpacity;
      // These setters also apply the colorizer effect to imgMap and imgHover, so the stored color
      // takes effect immediately.
      MapColorValue = game.GameSettings.MouseMapColor;
      HoverColorValue = game.GameSettings.MouseMapColor;

      clipping_rect = new Rect(game.GameSettings.cropRect.left, game.GameSettings.cropRect.top, game.GameSettings.cropRect.width, game.GameSettings.cropRect.height);

      HistoryTypes htype = rzHeader.RzSelectedHistory;
      _GameName = game.DisplayName;
      GameItem game2 = game;
      // For the all-games entry with the last-session period, the most recently updated game
      // replaces it. For example, all games plus LastSession fetches that game's map in the else
      // branch below and uses its play-time stats.
      if (game.IsAllGames && htype == HistoryTypes.LastSession) {
        game2 = _Host.TheManager.GetLatestUpdatedGame();
      }

      // All games with any other period uses a combined generator; _ActiveMap stays null so that
      // Reload goes through ReloadAllGames.
      if (game.IsAllGames && htype != HistoryTypes.LastSession) {
        _ActiveMap = null;

        // The manager is handed to the factory only once, the first time it is missing.
        if (_Factory.TheManager == null) {
          // initialize this for the factory and give it a manager for it to use!
          _Factory.TheManager = _Host.TheManager;
        }
        // Aggregate data is loaded before the combined generator is requested.
        _Host.TheManager.LoadAllGamesMousemapXML();
        RzMouseMapGenerator generator2 = _Factory.GetAllGamesGenerator(htype);
        ShowMapBasedOnProgress(generator2);
      }
      else {
        _ActiveMap = _Host.TheManager.GetMouseMap(game2, htype);
        RzMouseMapGenerator generator = _Factory.GetGenerator(_ActiveMap, game2);

        // A null generator means there is nothing to draw: the no-data panel is shown, the overlay
        // is hidden, the stats are still filled in and a background is still loaded.
        if (generator == null) {
          NoDataGrid.Visibility = Visibility.Visible;
          btnEdit.IsEnabled = (NoDataGrid.Visibility != Visibility.Visible);
          HideLoadingProgress();
          SetGameTime(game2);

          //do this anyway, because we're using the default background if we don't have anything 
          _BackgroundImagePath = game.CustomBackgroundPath;
          _DefaultBackgroundImagePath = game.DefaultBackgroundPath;
          // Uses the custom background when the game is set to use one, and the default background
          // otherwise.
          LoadBackgroundImage(imgDefault, imgBackground, game.IsUsingCustomBackground ? game.CustomBackgroundPath : game.DefaultBackgroundPath);
          
          return;
        }
        else {
          ShowMapBasedOnProgress(generator);
        }
      }

      SetGameTime(game2);
    }

    private void SetGameTime(GameItem game) {
      // The last-played time from the manager is converted to local time, while the hours played
      // depend on the history period selected in the header.
      DateTime lastPlayed = TimeZone.CurrentTimeZone.ToLocalTime(_Host.TheManager.GetLastPlayedMouseMap(game));
      string lastPlayedTime = lastPlayed.ToString();
      double hoursPlayed = _Host.TheManager.GetHoursPlayedMouseMap(game, rzHeader.RzSelectedHistory);

      SetGameTime(txtLastPlayed, txtHoursPlayed, lastPlayedTime, hoursPlayed);
    }

    #endregion

    #region Background Image Rendering

    private void imgBackground_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e) {
      // The placeholder is hidden only after a background with a nonzero height has arrived.
      if (imgBackground.Source != null && imgBackground.Source.Height > 0) {
        imgDefault.Visibility = Visibility.Hidden;
      }
    }

    #endregion

    #region Events

    private void Reload() {
      GameItem game = GetActiveGame();
      if (game == null) {
        return;
      }

      // All games asks the factory to reload by the selected period. A single game re-fetches its
      // generator, restarts the map and shows its current progress.
      if (game.IsAllGames) {
        HistoryTypes htype = rzHeader.RzSelectedHistory;
        _Factory.ReloadAllGames(htype);
      }
      else {
        // _ActiveMap is null after the all-games combined path or before any map has been shown,
        // and then nothing is reloaded.
        if (_ActiveMap != null) {
          RzMouseMapGenerator generator = _Factory.GetGenerator(_ActiveMap, game);
          if (generator != null) {
            generator.ReloadMap();
            ShowMapBasedOnProgress(generator);
          }
        }
      }
    }

    // Custom edit click event
    [Browsable(true)]
    public event EventHandler OnEditClick;

    /// <summary>
    /// Raises OnEditClick only when a handler is attached.
    /// </summary>
    private void btnEdit_Click(object sender, RoutedEventArgs e) {
      if (OnEditClick != null)
        OnEditClick(this, new EventArgs());
    }

    #endregion

    #region Loading Progress Visibility Routines
    private void OnProgressLoadingMap(RzMouseMapGenerator sender) {
      ShowMapBasedOnProgress(sender);
    }

    /// <summary>
    /// Progress decides the display. For example, 45 shows "45%" and opens the overlay on the first
    /// report; 100 with data loads both images and enables sharing; 100 without data shows the
    /// no-data panel; -1 just hides the overlay.
    /// </summary>
    private void ShowMapBasedOnProgress(RzMouseMapGenerator sender) {
      if (!_IsActive) {
        // we don't want to do anything because this page is not being shown!
        return;
      }

      if (sender.Progress >= 100) {
        if (sender.HasData) {
          GameItem game = GetActiveGame();
          if (game == null) {
            return;
          }

          //do this anyway, because we're using the default background if we don't have anything 
          _BackgroundImagePath = game.CustomBackgroundPath;
          _DefaultBackgroundImagePath = game.DefaultBackgroundPath;
          LoadBackgroundImage(imgDefault, imgBackground, game.IsUsingCustomBackground ? game.CustomBackgroundPath : game.DefaultBackgroundPath);

          // The stats text hidden during generation is shown again.
          if (txtHoursPlayed.Visibility != Visibility.Visible || txtLastPlayed.Visibility != Visibility.Visible) {
            txtHoursPlayed.Visibility = Visibility.Visible;
            txtLastPlayed.Visibility = Visibility.Visible;
          }

          // A load failure is logged with the output path, and the method continues to enable
          // sharing and close the overlay.
          try {
            imgMap.Source = RzUiHelper.LoadImage(sender.OutputPath);
            imgHover.Source = RzUiHelper.LoadImage(sender.OutputHoverPath);
          }
          catch (Exception) {
            ZallaRio.WriteLine("ERROR: Could not load generated file: " + sender.OutputPath);
          }

          _Host.EnableSharing(true);
        }
        else {
          NoDataGrid.Visibility = Visibility.Visible;
        }

        // Evaluated after both outcomes, so the edit button is disabled exactly when the no-data
        // panel is visible.
        btnEdit.IsEnabled = (NoDataGrid.Visibility != Visibility.Visible);
        HideLoadingProgress();
        UpdateScreenShot();
      }
      else {
        // The play-time stats stay hidden while a map is still generating.
        if (txtHoursPlayed.Visibility == Visibility.Visible || txtLastPlayed.Visibility == Visibility.Visible) {
          txtHoursPlayed.Visibility = Visibility.Hidden;
          txtLastPlayed.Visibility = Visibility.Hidden;
        }

        if (sender.Progress < 0) {
          // this is a cancel
          HideLoadingProgress();
        }
        else {
          txtProgress.Text = sender.Progress.ToString() + "%";

          // Runs only on the first report of a run; later reports just update the percentage text.
          if (LoadingGrid.Visibility != Visibility.Visible) {
            // clear the image until the new one is ready!
            imgMap.Source = null;
            imgHover.Source = null;
            mapCover.Visibility = Visibility.Visible;
            LoadingGrid.Visibility = Visibility.Visible;
            ContentsGrid.IsEnabled = false;
          }
        }
      }
    }

    /// <summary>
    /// Guarded so that repeated calls act only while the overlay is visible, which restores the
    /// cover and re-enables the contents once.
    /// </summary>
    private void HideLoadingProgress() {
      if (LoadingGrid.Visibility == Visibility.Visible) {
        mapCover.Visibility = Visibility.Hidden;
        LoadingGrid.Visibility = Visibility.Collapsed;
        ContentsGrid.IsEnabled = true;
      }
    }

    #endregion

    #region When global history drop down is changed

    /// <summary>
    /// Changing the period redraws from scratch, even if this tab is not active.
    /// </summary>
    private void rzHeader_OnRzPeriodSelectedChanged(object sender, EventArgs e) {
      ShowGameMap();
    }

    #endregion

    #region Colorize the data!

    /// <summary>
    /// The color value is stored and immediately applied as a colorizer effect on the matching
    /// image through RzViewHelper.
    /// </summary>
    double _MapColorValue;
    public double MapColorValue {
      get { return _MapColorValue; }
      set {
        _MapColorValue = value;
        RzViewHelper.SetColorizerEffect(imgMap, _MapColorValue);
      }
    }

    double _HoverColorValue;
    public double HoverColorValue {
      get { return _HoverColorValue; }
      set {
        _HoverColorValue = value;
        RzViewHelper.SetColorizerEffect(imgHover, _HoverColorValue);
      }
    }

    #endregion

    /// <summary>
    /// Loaded from GameSettings.cropRect in ShowGameMap and written back field by field in
    /// UpdateGameSettings.
    /// </summary>
    public Rect clipping_rect;

    /// <summary>
    /// The map shown for a single game, and null in the combined all-games mode.
    /// </summary>
    private MapDataMouse _ActiveMap;

    private void RzMapTabViewBase_Loaded(object sender, RoutedEventArgs e) {
      // Sample image shown inside the no-data panel.
      imgNoData.Source = RzUiHelper.SampleDataMouseMapImage;
    }

  }
}
