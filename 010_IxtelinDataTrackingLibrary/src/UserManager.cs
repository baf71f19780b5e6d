/*
 * Builds the per-user data folder paths and serves them through static getters, while each
 * instance owns its own UserItem. Until Refresh runs, every getter returns an empty string.
 * Refresh resets the user item, takes the current user code from AnalyticsSettings, falls back to
 * "All" when that code is empty, and combines it with the folders from DataFolderManager. Because
 * the paths are static, the most recent Refresh on any instance sets them for every caller.
 */
using System;
using System.IO;

using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking
{
    public class UserManager
    {
        private static string s_DataTrackingFolder = "";
        private Common.UserItem _User = new Common.UserItem();
        private static string s_OfflineUserFolder = "";
        private static string s_StatsFolder = "";
        private static string s_MouseMapsFolder = "";
        private static string s_HeatMapsFolder = "";
        private static string s_GameCustomBackgroundFolder = "";
        private static string s_GameCustomArtFolder = "";
        private static string s_GameSettingsFolder = "";

        public UserManager()
        {
            
        }

        public static string GetDataTrackingFolder()
        {
            return s_DataTrackingFolder;
        }

        public static string GetOfflineUserFolder()
        {
            return s_OfflineUserFolder;
        }

        public static string GetGameCustomBackgroundFolder()
        {
            return s_GameCustomBackgroundFolder;
        }

        public static string GetGameCustomArtFolder()
        {
            return s_GameCustomArtFolder;
        }

        public static string GetGameSettingsFolder()
        {
            return s_GameSettingsFolder;
        }

        public static string GetStatsFolder()
        {
            return s_StatsFolder;
        }

        public static string GetMouseMapsFolder()
        {
            return s_MouseMapsFolder;
        }

        public static string GetHeatMapsFolder()
        {
            return s_HeatMapsFolder;
        }

        public UserItem Info
        {
            get
            {
                return _User;
            }
        }

        /// <summary>
        /// Resets only the user item; the static folder paths keep their values.
        /// </summary>
        public void Reset()
        {
            _User.Reset();
        }

        ~UserManager()
        {
           

        }

        public void Initialize(String appdir)
        {
        }

        /// <summary>
        /// Example: with offline folder O and an empty user code, the offline user folder becomes
        /// O\All, and the game background folder becomes O\All\GAMEFOLDERNAME\BACKGROUNDFOLDERNAME.
        /// The stats, mouse map and heat map folders sit under the local folder and do not include
        /// the code, so every user shares them.
        /// </summary>
        public void Refresh()
        {
            Reset();
            string code = AnalyticsSettings.GetCurrentUserCode();
            if (string.IsNullOrEmpty(code))
            {
                code = "All";
            }

            // The data tracking folder comes from GetDataFolder, separate from the local folder
            // that the stats and map paths below are built on.
            s_DataTrackingFolder = DataFolderManager.GetDataFolder();
            String datafolder = DataFolderManager.GetLocalFolder();
            String offlinefolder = DataFolderManager.GetOfflineFolder();
            s_OfflineUserFolder = Path.Combine(offlinefolder, code);
            s_StatsFolder = Path.Combine(datafolder, Common.Utils.FileDefinitions.STATSFOLDERNAME);
            s_MouseMapsFolder = Path.Combine(datafolder, Common.Utils.FileDefinitions.MOUSEMAPSFOLDERNAME);
            s_HeatMapsFolder = Path.Combine(datafolder, Common.Utils.FileDefinitions.HEATMAPSFOLDERNAME);

            s_GameCustomBackgroundFolder = Path.Combine(offlinefolder, code, Common.Utils.FileDefinitions.GAMEFOLDERNAME, Common.Utils.FileDefinitions.BACKGROUNDFOLDERNAME);
            s_GameCustomArtFolder = Path.Combine(offlinefolder, code, Common.Utils.FileDefinitions.GAMEFOLDERNAME, Common.Utils.FileDefinitions.ARTFOLDERNAME);
            s_GameSettingsFolder = Path.Combine(offlinefolder, code, Common.Utils.FileDefinitions.GAMEFOLDERNAME, Common.Utils.FileDefinitions.SETTINGSFOLDERNAME);

        }
    }
}
