/*
 * Wraps a GameSignature and exposes its fields. From the display name it derives a safe stats file
 * name, and from that the default names of the avatar and background art files. A GameIdentifier
 * whose Name and EntryGuid are copied from the signature at construction. The art path getters
 * fill themselves in on first read, so they depend on GeneratedStatsFileName being set by then.
 * Settings are read and written through GameUiSettingsPath. One shared "ALL GAMES" item is created
 * on first request and reused afterwards.
 */
using System;
using System.Linq;
using System.IO;
using System.ComponentModel;

using Ixtelin.GameScannerCommon;
using Ixtelin.DataTracking.Common.Utils;

using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.Common
{
    public class GameItem
    {
        static GameItem()
        {
        }

        /// <summary>
        /// Replacing the signature through the setter does not touch _GameId or
        /// _GeneratedStatsFileName, so those keep values derived from the previous signature.
        /// </summary>
        private GameSignature _Signature = new GameSignature();

        // this path ONLY contains the file name, not the path
        private string _GeneratedStatsFileName = "";
        /// <summary>
        /// An empty or whitespace value means the matching art path has not been derived yet; each
        /// getter fills it from _GeneratedStatsFileName on first read.
        /// </summary>
        private string _CustomAvatarPath = "";
        private string _DefaultAvatarPath = "";
        private string _CustomBackgroundPath = "";
        private string _DefaultBackgroundPath = "";

        private string _DisplayLocalPath;

        private string _GameSettingsPath;

        private object _Tag;

        private string _UserAvatarForAllGames;

        private GameSettings _GameSettings;

        /// <summary>
        /// Stays at DateTime.MinValue until a caller assigns a time.
        /// </summary>
        private DateTime _LatestUpdatedStats = DateTime.MinValue;

        private bool _isAllGames = false;

        private bool _IsCloudGame = false;

        /// <summary>
        /// Its Name and EntryGuid are copied from the signature in the constructors, and only
        /// DisplayName's setter keeps Name in step afterwards.
        /// </summary>
        private GameIdentifier _GameId = new GameIdentifier();

        public string UserAvatarForAllGames
        {
            get { return _UserAvatarForAllGames; }
            set { _UserAvatarForAllGames = value; }
        }

        public GameSignature Signature
        {
            get { return _Signature; }
            set { _Signature = value; }
        }

        public bool IsAllGames { get { return _isAllGames; } }

        public bool IsCloudGame
        {
            get { return _IsCloudGame; }
            set { _IsCloudGame = value; }
        }

        public string CustomAvatarPath
        {
            get
            {
                // The derived name is cached, so a later change to GeneratedStatsFileName is not
                // reflected. Setting the property to empty or whitespace makes the next read
                // derive it again.
                if (String.IsNullOrWhiteSpace(_CustomAvatarPath))
                {
                    _CustomAvatarPath = SafeFileName.GenerateCustomAvatarFilename(_GeneratedStatsFileName);
                }

                return _CustomAvatarPath;
            }
            set
            {
                _CustomAvatarPath = value;
            }
        }

        public string DefaultAvatarPath
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_DefaultAvatarPath))
                {
                    _DefaultAvatarPath = SafeFileName.GenerateDefaultAvatarFilename(_GeneratedStatsFileName);
                }

                return _DefaultAvatarPath;
            }
            set
            {
                _DefaultAvatarPath = value;
            }
        }

        public string CustomBackgroundPath
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_CustomBackgroundPath))
                {
                    _CustomBackgroundPath = SafeFileName.GenerateCustomBackgroundFilename(_GeneratedStatsFileName);
                }

                return _CustomBackgroundPath;
            }
            set
            {
                _CustomBackgroundPath = value;
            }
        }

        public string DefaultBackgroundPath
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_DefaultBackgroundPath))
                {
                    _DefaultBackgroundPath = SafeFileName.GenerateDefaultBackgroundFilename(_GeneratedStatsFileName);
                }

                return _DefaultBackgroundPath;
            }
            set
            {
                _DefaultBackgroundPath = value;
            }
        }

        /// <summary>
        /// Checks the file system on every read and is true only when the custom background file
        /// exists at that moment.
        /// </summary>
        public bool IsUsingCustomBackground
        {
            get { return File.Exists(CustomBackgroundPath); }
        }

        public bool IsUsingCustomArt
        {
            get { return File.Exists(CustomAvatarPath); }
        }

        public bool IsDefaultAvatarAvailable
        {
            get { return File.Exists(DefaultAvatarPath); }
        }

        public bool IsDefaultBackgroundAvailable
        {
            get { return File.Exists(DefaultBackgroundPath); }
        }

        /// <summary>
        /// the gameitem constructor for ALL Games
        /// </summary>
        private GameItem()
        {
            GameSignature signature = new GameSignature();
            signature.DisplayName = "ALL GAMES" ;
            _Signature = signature;
            _GeneratedStatsFileName = Ixtelin.DataTracking.Common.Utils.SafeFileName.GenerateSafeFilename(signature.DisplayName);
            // Reads DisplayName back from _Signature, so this must come after the signature is
            // assigned above.
            GameId.Name = this.DisplayName;

            // The current user URL is stored only on the all-games item; the public constructors
            // leave it null.
            _UserAvatarForAllGames = AnalyticsSettings.GetCurrentUserUrl();
            _isAllGames = true;
        }

        public GameItem(GameSignature signature)
        {
            _Signature = signature;
            // A null signature throws here when its DisplayName is read.
            _GeneratedStatsFileName = Ixtelin.DataTracking.Common.Utils.SafeFileName.GenerateSafeFilename(signature.DisplayName);
            GameId.Name = this.DisplayName;
            GameId.EntryGuid = _Signature.EntryGUID;
        }

        public GameItem(string name, string guid)
        {
            _Signature = new GameSignature();
            _Signature.DisplayName = name;
            // A null or whitespace guid leaves EntryGUID at the signature's default. A non-empty
            // string that is not a GUID makes the Guid constructor throw FormatException.
            if(!String.IsNullOrWhiteSpace(guid))
                _Signature.EntryGUID = new Guid(guid);
            GameId.Name = this.DisplayName;
            GameId.EntryGuid = _Signature.EntryGUID;
            _GeneratedStatsFileName = Ixtelin.DataTracking.Common.Utils.SafeFileName.GenerateSafeFilename(name);
        }

        ~GameItem()
        {
        }

        #region properties from signature
        public string DefaultExe { get { return _Signature.DefaultExe; } }
        public string DefaultFolder { get { return _Signature.DefaultFolder; } }
        public string DefaultFolderExe { get { return _Signature.DefaultFolderExe; } }
        public string DisplayIconPath { get { return _Signature.DisplayIconPath; } }
        public string DisplayName
        {
            get { return _Signature.DisplayName; }
            // Keeps _GameId.Name in step with the signature. GeneratedStatsFileName is not
            // regenerated, so stats and art files keep the old name.
            set 
            {
                _Signature.DisplayName = value; 
                _GameId.Name = value;
            }
        }
        public Guid GameGuid { get { return _Signature.GameGUID; } }
        public string Version { get { return _Signature.Version; } }
        public string ProcessName { get { return _Signature.ProcessName; } }
        public Guid EntryGuid
        {
            get { return _Signature.EntryGUID; }
            // Does not update GameId.EntryGuid, which keeps the value copied at construction.
            set { _Signature.EntryGUID = value; }
        }
        #endregion

        public string DisplayLocalPath 
        { 
            get { return _DisplayLocalPath; }
            set { _DisplayLocalPath = value; } 
        }

        // this path ONLY contains the file name, not the path
        public string GeneratedStatsFileName
        {
            get { return _GeneratedStatsFileName; }
            set { _GeneratedStatsFileName = value; } // this path ONLY contains the file name, not the path
        }

        public string GameUiSettingsPath
        {
            get { return _GameSettingsPath; }
            set { _GameSettingsPath = value; }
        }

        public GameSettings GameSettings
        {
            get { return _GameSettings;  }
            set { _GameSettings = value;  }
        }

        public object Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }

        /// <summary>
        /// Replaces _GameSettings with whatever GameSettings.Load returns for the path currently
        /// held in GameUiSettingsPath.
        /// </summary>
        public void LoadSettings()
        {
            _GameSettings = GameSettings.Load(_GameSettingsPath);
        }

        /// <summary>
        /// Throws NullReferenceException if neither LoadSettings nor the GameSettings setter has
        /// supplied an object.
        /// </summary>
        public void SaveSettings()
        {
            _GameSettings.Save(_GameSettingsPath);
        }

        public String LaunchExe
        {
            get
            {
                // The only signature-backed member that tolerates a null signature; the others
                // throw if Signature is set to null.
                if (_Signature != null)
                {
                    return _Signature.LaunchExe;
                }
                return "";
            }
        }


        public DateTime LatestUpdatedStats
        {
            get { return _LatestUpdatedStats; }
            set { _LatestUpdatedStats = value; }
        }

        public GameIdentifier GameId
        {
            get { return _GameId; }
            set { _GameId = value; }
        }


        /// <summary>
        /// Method returns the GameItem Object created for ALL Games
        /// </summary>
        /// <returns>GameItem created for all games</returns>
        public static GameItem GetGameItemForAllGames()
        {
            // Built on the first call; every later call returns the same object, so changes made
            // to it are seen by all callers.
            if (_AllGamesItem == null)
            {
                _AllGamesItem = new GameItem();
                _AllGamesItem._isAllGames = true;
                _AllGamesItem._Signature.DisplayName = "ALL GAMES"; 
            }
            return _AllGamesItem;
        }

        private static GameItem _AllGamesItem = null;
    }
}
