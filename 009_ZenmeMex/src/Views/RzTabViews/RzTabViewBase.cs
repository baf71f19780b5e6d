/*
 * Base class for the tab views: a UserControl implementing IRzView whose hooks are empty virtuals,
 * except that it stores the host and the active flag. The stored host is the route to the active
 * game, which GetActiveGame resolves through the host's manager. Shared helpers format play time
 * into two text blocks, enable or disable a header bar, and refill the header's history entries
 * while keeping the selected history.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Ixtelin.Sharing.UI;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.FrontEnd;
using Ixtelin.Wpf.Localization;
using Ixtelin.DataTracking.Logs;
using ZenmeMex.UserControls;

namespace ZenmeMex.Views
{
    public class RzTabViewBase : UserControl, IRzView
    {
        /// <summary>
        /// Set only by SetReferenceView. While it is null, GetActiveGame returns null and the
        /// helpers that need a game do nothing.
        /// </summary>
        protected IRzViewHost _Host = null;
        /// <summary>
        /// Toggled by ActivateView; RzViewStats checks it before rebuilding anything.
        /// </summary>
        protected bool _IsActive = false;

        public virtual void SetReferenceView(IRzViewHost host)
        {
            _Host = host;
        }

        public virtual void OnGameSelected()
        {
        }

        public virtual void UpdateScreenShot()
        {
        }
        public virtual void Refresh()
        {
        }
        public virtual void Clear()
        {
        }
        public virtual void ActivateView(bool active)
        {
            _IsActive = active;
        }
        public virtual void Share(RzSharingTypes sharetype)
        {
        }
        public virtual void CancelAllProcessing()
        {
        }
        public virtual void UpdateGameSettings()
        {
        }
        public virtual void HandleFileChanges()
        {
        }
        public virtual void UpdateLanguage()
        {
        }
        public virtual void SetDemoMode(bool isdemo)
        {
        }
        /// <summary>
        /// Splits fractional hours into whole hours and minutes. For example, 2.5 gives 150
        /// minutes, hours 2, remainder 30, minutes 30, and 1.999 gives 119.94 minutes, hours 1,
        /// minutes 59 after flooring. Both text blocks are required, otherwise nothing changes.
        /// </summary>
        protected void SetGameTime(TextBlock txtlastupdated, TextBlock txthoursplayed, string lastplayed, double hoursplayed)
        {

            if (txtlastupdated == null || txthoursplayed == null)
                return;
            double totalMinutes = 0;


            int hours = 0; ;

            totalMinutes = 0;

            int minutes = 0;


            // With no play time, hours and minutes stay 0 and the last-played text becomes the
            // never label, not upper-cased and with its visibility untouched.
            if (hoursplayed > 0)
            {
                totalMinutes = hoursplayed * 60;
                hours = (int)(totalMinutes / 60);
                totalMinutes = totalMinutes - hours * 60;
                minutes = (int)Math.Floor(totalMinutes);
                // With play time but an empty lastplayed, the last-played block keeps whatever it
                // showed before.
                if (!String.IsNullOrEmpty(lastplayed))
                {
                    txtlastupdated.Text = (LocalizationManager.ResourceManager.GetString("LAST_PLAYED_") + lastplayed).ToUpper();
                    txtlastupdated.Visibility = Visibility.Visible;
                }
            }
            else
            {
                txtlastupdated.Text = LocalizationManager.ResourceManager.GetString("LAST_PLAYED_") + LocalizationManager.ResourceManager.GetString("NEVER");
            }

            // Neutral or English UI cultures get singular or plural unit words as extra format
            // arguments, e.g. 1 hour but 2 hours. Other cultures use a format that takes only the
            // two numbers.
            if (LocalizationManager.UICulture.IsNeutralCulture ||
                String.Compare(LocalizationManager.UICulture.TwoLetterISOLanguageName, "en") == 0)
            {
                String hourString = (hours == 1) ? LocalizationManager.ResourceManager.GetString("TIME_PLAYED_HOUR") :
                                                   LocalizationManager.ResourceManager.GetString("TIME_PLAYED_HOURS");

                String minuteString = (minutes == 1) ? LocalizationManager.ResourceManager.GetString("TIME_PLAYED_MINUTE") :
                                                       LocalizationManager.ResourceManager.GetString("TIME_PLAYED_MINUTES");
            

                txthoursplayed.Text = string.Format(LocalizationManager.ResourceManager.GetString("TIME_PLAYED_ENGLISH_text"), hours, hourString, minutes, minuteString).ToUpper();
            }

            else
            {
                txthoursplayed.Text = string.Format(LocalizationManager.ResourceManager.GetString("TIME_PLAYED_text"), hours, minutes).ToUpper();
            }
        }
        /// <summary>
        /// Disabling also resets the history to None and blanks the device selector text. Because
        /// PopulateHistory checks IsStatsDataSupported, a disabled header is not refilled.
        /// </summary>
        protected void EnableHeader(bool enabled, RzViewHeaderBarControl rzheader)
        {
            if (rzheader == null)
                return;

            if (!enabled)
            {
                rzheader.RzSelectedHistory = HistoryTypes.None;
                rzheader.RzDeviceSelector.Text = "";
            }

            rzheader.IsStatsDataSupported = enabled;
            rzheader.IsEnabled = enabled;
        }
        public GameItem GetActiveGame()
        {

            // Returns null when there is no host, no active game id, or no manager item for that
            // id.
            if (_Host == null || _Host.ActiveGameId == null)
                return null;

            GameItem gameitem = _Host.TheManager.GetGameItem(_Host.ActiveGameId);

            if (gameitem == null)
                return null;

            return gameitem;
        }
        /// <summary>
        /// Rebuilds the header's history entries for heatmap or stats, passing whether the game is
        /// the all-games entry. It then writes back the history read before the rebuild, so the
        /// selection is unchanged by the call. It does nothing without an active game or when the
        /// header does not support stats data.
        /// </summary>
        protected void PopulateHistory(RzViewHeaderBarControl rzheader, bool usemaphistory)
        {
            GameItem game = GetActiveGame();

            if (game == null || !rzheader.IsStatsDataSupported)
                return;

            HistoryTypes history = rzheader.RzSelectedHistory;
            
            if (usemaphistory)
            {
                RzUiHelper.AddHeatmapHistoryToBar(rzheader, game.IsAllGames);
            }
            else
            {
                RzUiHelper.AddStatsHistoryToBar(rzheader, game.IsAllGames);
            }

            rzheader.RzSelectedHistory = history;
        }
    }

}
