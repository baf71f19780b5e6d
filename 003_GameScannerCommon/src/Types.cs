/*
 * Defines the shared vocabulary of a request, response and event protocol carried over a pipe
 * whose name is fixed here, plus the data types that can serve as its payloads. A packet starts
 * with a 7-byte header laid out by the PKT_* constants: an RzGSPacketType byte, then an
 * RzGSPacketCmdID, then a length, with data from offset 7. GameScannerErrorCode lists the outcome
 * codes. The data-contract classes (GameInfo, GameSettings, GameSignature and its wrappers) are
 * turned into byte arrays by SerializeObject2Bytes and back by DeserializeBytes2Object. The same
 * System.Type must be passed to both for a round trip to work.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO;

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// Holds only static and constant members plus nested enums, with no instance state, so nothing
    /// has to be created or initialized before its helpers are called.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Both ends must use this exact name to reach each other. It is static readonly rather
        /// than const, so referencing assemblies read the value at run time instead of copying it
        /// in at compile time.
        /// </summary>
        public static readonly string PipeName = "GameScannerPipe";

        /// <summary>
        /// Only GS_SUCCESS has an explicit value. Every later member takes the next integer in
        /// declaration order, so GS_NOT_CONFIGURED is 1, GSC_IPC_SERVICE_NOT_AVAILABLE is 25 and
        /// GSC_NOT_IMPLEMENTED is 30. Inserting or reordering a member renumbers everything after
        /// it and changes the meaning of any code already stored or sent as a number, so new codes
        /// belong at the end.
        /// </summary>
        public enum GameScannerErrorCode : int
        {
            GS_SUCCESS = 0,
            GS_NOT_CONFIGURED,
            GS_MASTER_LIST_NOT_FOUND,
            GS_MASTER_LIST_EXT_NOT_FOUND,
            GS_MASTER_LIST_EMPTY,
            GS_MASTER_LIST_EXT_EMPTY,
            GS_LOCAL_LIST_NOT_FOUND,
            GS_LOCAL_LIST_EMPTY,
            GS_LOCAL_LIST_ITEM_FOUND,
            GS_LOCAL_LIST_ITEM_NOT_FOUND,
            GS_LOCAL_LIST_ITEM_ADDED,
            GS_USER_LIST_NOT_FOUND,
            GS_USER_LIST_ITEM_FOUND,
            GS_USER_LIST_ITEM_NOT_FOUND,
            GS_FAV_LIST_ITEM_NOT_FOUND,
            GS_FAV_LIST_ITEM_FOUND,
            GS_SCAN_IN_PROGRESS,
            GS_SCAN_IDLE,
            GS_GAME_NOT_FOUND,
            GS_UPDATE_ENABLED,
            GS_UPDATE_DISABLED,
            GS_ATT_LIST_NOT_ENOUGH_INFO,
            GS_BAD_INFO,
            GS_FAILED,
            GS_UNKNOWN,
            /// <summary>
            /// The GSC_ members are interleaved with GS_ members rather than grouped, so no numeric
            /// range separates the two prefixes; test for the named members instead.
            /// </summary>
            GSC_IPC_SERVICE_NOT_AVAILABLE,
            GSC_IPC_IO_ERROR,
            GS_GETGAME_IN_PROGRESS,
            GSC_IPC_SERVICE_NOT_INSTALLED,
            GSC_REQUEST_TIMEOUT,
            GSC_NOT_IMPLEMENTED,
        }
        /// <summary>
        /// Implicit values run from MASTER_LIST 0 to HISTORY_LIST 4 in declaration order.
        /// </summary>
        public enum GameListType : int
        {
            MASTER_LIST = 0,
            LOCAL_LIST,
            USER_LIST,
            SETTINGS_LIST,
            HISTORY_LIST,
        }
        /// <summary>
        /// Declared as byte so a value fits the single header byte at PKT_TYPE_LOC: requests are 0,
        /// responses 1 and events 2.
        /// </summary>
        public enum RzGSPacketType : byte
        {
            GS_TYPE_REQUEST = 0,
            GS_TYPE_RESPONSE,
            GS_TYPE_EVENT,
        }

        /// <summary>
        /// Every member has an explicit value, so adding one never renumbers the others, and the
        /// ushort base keeps each ID within the two header bytes at PKT_CMDID_LOC. The high hex
        /// digit groups the IDs: 0x1xxx configuration and scanning, 0x2xxx list operations, 0x3xxx
        /// per-game and list values, 0x4xxx events, and 0x5xxx folder, file-name, version and
        /// running-game queries. A new ID must not reuse a taken value, since two names with one
        /// number cannot be told apart on the wire.
        /// </summary>
        public enum RzGSPacketCmdID : ushort
        {
            /* Packet Type = GS_TYPE_REQUEST*/
            GS_CONFIG                   = 0x1000,
            GS_START_SCAN               = 0x1001,
            GS_STOP_SCAN                = 0x1002,
            GS_DISABLE_UPDATE           = 0x1003,
            GS_ENABLE_UPDATE            = 0x1004,
            GS_CONFIG_SET_USER          = 0x1005,
            GS_START_EXT_SCAN           = 0x1006,

            /// <summary>
            /// This block runs without gaps from 0x2000 to 0x200F, so the next free ID here is
            /// 0x2010.
            /// </summary>
            GS_GET_LGL                  = 0x2000,
            GS_GET_UGL                  = 0x2001,
            GS_ADD_GAME_TO_UGL          = 0x2002,
            GS_ADD_GAME_TO_UGL_EX       = 0x2003,
            GS_REMOVE_GAME_IN_UGL       = 0x2004,
            GS_REMOVE_GAME_IN_UGL_EX    = 0x2005,
            GS_CLEAR_UGL                = 0x2006,
            GS_CLEAR_UGL_EX             = 0x2007,
            GS_REMOVE_GAME_IN_LGL       = 0x2008,
            GS_CLEAR_LGL                = 0x2009,
            GS_ADD_DETECTED_GAME        = 0x200A,
            GS_LOAD_LGL                 = 0x200B,
            GS_SAVE_LGL                 = 0x200C,
            GS_MERGE_UGL                = 0x200D,
            GS_MERGE_GSL                = 0x200E,
            GS_ADD_STEAM_URL_TO_UGL     = 0x200F,

            /// <summary>
            /// This block runs without gaps from 0x3000 to 0x301F, so the next free ID here is
            /// 0x3020.
            /// </summary>
            GS_SET_FAVORITE_STATE       = 0x3000,
            GS_GET_FAVORITE_STATE       = 0x3001,
            GS_SET_OVERLAY_STATE        = 0x3002,
            GS_SET_OVERLAY_STATE_EX     = 0x3003,
            GS_GET_OVERLAY_STATE        = 0x3004,
            GS_SET_HWBOOST_STATE        = 0x3005,
            GS_GET_HWBOOST_STATE        = 0x3006,
            GS_SET_ALIAS                = 0x3007,
            GS_GET_ALIAS                = 0x3008,
            GS_GET_GETGAMEEXTINFO       = 0x3009,
            GS_SET_HIDDEN_STATE         = 0x300A,
            GS_GET_HIDDEN_STATE         = 0x300B,
            GS_SET_INTERACT_TIME        = 0x300C,
            GS_GET_INTERACT_TIME        = 0x300D,
            GS_SET_LASTPLAYEDGAME       = 0x300E,
            GS_GET_LASTPLAYEDGAME       = 0x300F,
            GS_SET_LAUNCHPARAMETERS     = 0x3010,
            GS_SET_WORKINGDIRECTORY     = 0x3011,
            GS_GET_WORKINGDIRECTORY     = 0x3012,
            GS_GETGAMESIGNATURE         = 0x3013,
            GS_GETMASTERGAMELISTVERSION = 0x3014,
            GS_GETMASTERGAMELISTEXTVERSION = 0x3015,
            GS_GET_USERLASTINTERACT_TIME = 0x3016,
            GS_SET_USERLASTINTERACT_TIME = 0x3017,
            GS_GET_USERLAUNCHPARAMETERS = 0x3018,
            GS_SET_USERLAUNCHPARAMETERS = 0x3019,
            GS_GET_USERTOTALPLAYEDTIME = 0x301A,
            GS_SET_USERTOTALPLAYEDTIME = 0x301B,
            GS_SETTINGS_CLEARGAMESETTINGS = 0x301C,
            GS_SETTINGS_GETGAMESETTINGS = 0x301D,
            GS_SETTINGS_REMOVEGAMESETTINGS = 0x301E,
            GS_UPDATE_GAMEPARAMETERS    = 0x301F,

            /* Event GS_TYPE_EVENT */
            GS_SCAN_FINISH_EVENT        = 0x4000,
            /// <summary>
            /// Event IDs run without gaps from 0x4000 to 0x400F. The _WITH_PID variants at 0x400D
            /// and 0x400E are distinct from the plain started and stopped IDs at 0x4001 and 0x4002,
            /// so a handler matching one pair does not receive the other.
            /// </summary>
            GS_GAME_STARTED_EVENT       = 0x4001,
            GS_GAME_STOPPED_EVENT       = 0x4002,
            GS_LGL_UPDATED_EVENT        = 0x4003,
            GS_LGL_XML_UPDATED_EVENT    = 0x4004,
            GS_UGL_XML_UPDATED_EVENT    = 0x4005,
            GS_MGL_XML_UPDATED_EVENT    = 0x4006,
            GS_FILE_DOWNLOAD_COMPLETE_EVENT    = 0x4007,
            GS_UPDATE_CHECKING_COMPLETE_EVENT   = 0x4008,
            GS_SETTINGS_LIST_UPDATE_EVENT   = 0x4009,
            GS_LOL_START_EVENT   = 0x400A,
            GS_LOL_STOP_EVENT   = 0x400B,
            GS_GAME_FOUND_EVENT = 0x400C,
            GS_GAME_STARTED_WITH_PID_EVENT = 0x400D,
            GS_GAME_STOPPED_WITH_PID_EVENT = 0x400E,
            GS_GAME_CHILD_START_EVENT = 0x400F,

            GS_GET_XML_FOLDER           = 0x5000,
            GS_GET_XML_FILENAME         = 0x5001,
            GS_UTIL_GETEXPANDEDPATH     = 0x5002,
            GS_UTIL_GETOVERLAYSUPPORTOPTION = 0x5003,
            GS_UTIL_GETVERSION          = 0x5004,
            GS_UTIL_GETSERVICEVERSION   = 0x5005,
            GS_UTIL_GETXMLFILENAME      = 0x5006,
            GS_UTIL_GETXMLFOLDER        = 0x5007,
            GS_GET_RUNNINGGAME          = 0x5008,
            GS_GET_RUNNINGGAMESYNC      = 0x5009,
            /// <summary>
            /// Despite the _EVENT suffix, this ID is 0x500A, one past GS_GET_RUNNINGGAMESYNC, so a
            /// check for the 0x4000 to 0x4FFF event range does not include it; match it by its enum
            /// member instead.
            /// </summary>
            GS_GETGAME_FINISH_EVENT     = 0x500A,
            
        }

        /// <summary>
        /// The named entries take implicit values 0 through 9 in declaration order. Custom is
        /// pinned at 0xFF (255), so entries appended before it continue at 10 without colliding.
        /// </summary>
        public enum AppName : int
        {
            Emily = 0,
            Heidi,
            IxtelinComms,
            Mel,
            Kel,

            RzCloudInstaller,
            SBApps,

            Kel2,
            GameScanner,
            Rig,

            Custom = 0xFF,
        }

         /// <summary>
         /// Three-state result, so an attribute that is absent (NOT_FOUND, 2) is not confused with
         /// one set to FALSE (0). Because GameAttributeOption is a separate type, moving a value
         /// between the two needs a cast, which keeps the number.
         /// </summary>
         public enum GameAttributeState : int // The same value with GameAttributeOption
        {
            FALSE = 0,
            TRUE,

            NOT_FOUND,
        }
         /// <summary>
         /// Any cast between this enum and GameAttributeState maps by number. Changing one list
         /// without the other would make TRUE or NOT_FOUND land on a different meaning.
         /// </summary>
         public enum GameAttributeOption : int
        {
            FALSE = 0,
            TRUE,

            NOT_FOUND,
        }

        /// <summary>
        /// Byte offsets inside a packet buffer. A one-byte type and a two-byte command ID put the
        /// length field at 3, spanning four bytes, so the payload starts at 7. These constants set
        /// positions only, not the byte order of the multi-byte fields.
        /// </summary>
        public const int PKT_TYPE_LOC = 0;
        public const int PKT_CMDID_LOC = 1 ; //1-2
        public const int PKT_LENGTH_LOC = 3 ; //3-6
        public const int PKT_DATA_LOC =7;

        /// <summary>
        /// Equals PKT_DATA_LOC because the header is everything before the payload. A buffer
        /// carrying a 100-byte payload is 107 bytes long, and a buffer shorter than 7 bytes cannot
        /// hold a full header.
        /// </summary>
        public const int PKT_HEADER_LENGTH = 7;

        /// <summary>
        /// Builds a new DataContractSerializer for objType on every call and writes obj as XML into
        /// an in-memory stream. ToArray copies exactly the bytes written, so the array stays valid
        /// after the stream is disposed. objType should be the data-contract type of obj, because
        /// the root element name comes from it and DeserializeBytes2Object needs that same type to
        /// read the result back.
        /// </summary>
        public static byte[] SerializeObject2Bytes(System.Type objType, object obj)
        {
            // The catch clause below only rethrows with throw;, which keeps the original stack
            // trace. An InvalidOperationException, like any other exception here, reaches the
            // caller unchanged, and no partial array is returned.
            try
            {
                byte[] result;
                // Serialize object to memory stream
                using (MemoryStream memStream = new MemoryStream())
                {
                    DataContractSerializer serializer = new DataContractSerializer(objType);

                    serializer.WriteObject(memStream, obj);
                    result = memStream.ToArray();
                }
                return result;
            }
            catch  (InvalidOperationException)
            {
                // pass the error on to the caller
                throw;
            }
        }

        /// <summary>
        /// Reverses SerializeObject2Bytes by reading one object of type objType from source and
        /// returning it as object, which the caller must cast. Failures are handled unevenly: a
        /// null objType or null source throws before the try block, while any exception raised
        /// during reading, such as from malformed or truncated XML, is printed and swallowed.
        /// </summary>
        public static object DeserializeBytes2Object(System.Type objType, byte[] source)
        {
            DataContractSerializer deserializer = new DataContractSerializer(objType);
            // Fallback returned when reading fails. It is a plain object rather than null, so a
            // direct cast by the caller then throws InvalidCastException and an as cast yields
            // null; either way the real cause appears only in the console output.
            object result = new object();
            // The stream wraps source directly without copying it and is disposed once reading
            // ends.
            using (MemoryStream memStream = new MemoryStream(source))
            {
                try
                {
                    // ReadObject checks the root element against the contract of objType. Bytes
                    // written for GameInfo therefore cannot be read back as GameSettings, even
                    // though both share member names, and that failure lands in the catch below.
                    result = deserializer.ReadObject(memStream);
                }
                catch (System.Exception e)
                {
                    // Only the exception text reaches the console. Nothing is rethrown or flagged,
                    // so callers must check the type of the returned value themselves.
                    System.Console.WriteLine("Deserializer - blew up: " + e.ToString());
                }
            }
            return result ;
        }
    }

    /// <summary>
    /// The empty Namespace leaves the XML elements without a namespace. Each DataMember Name fixes
    /// its element name independently of the C# property, so changing a Name breaks reading data
    /// written under the old one.
    /// </summary>
    [DataContract(Name = "GameInfo",  Namespace = "")]
    public class GameInfo
    {
        [DataMember(Name = "INFO_DisplayName")]
        public string INFO_DisplayName { get; set; }

        [DataMember(Name = "INFO_EntryGUID")]
        public Guid INFO_EntryGUID { get; set; }

        [DataMember(Name = "INFO_GameID")]
        public string INFO_GameID { get; set; }

        [DataMember(Name = "INFO_LaunchExe")]
        public string INFO_LaunchExe { get; set; }

        /// <summary>
        /// DataContractSerializer creates instances without running constructors. This constructor
        /// matters only to code that builds a GameInfo with new, and every member then starts at
        /// its default: null strings and Guid.Empty.
        /// </summary>
        public GameInfo() { }
    }

    /// <summary>
    /// Carries the four GameInfo identity members under the same element names, plus the ATT_
    /// attributes. Members absent from incoming XML are not required, so they keep their defaults:
    /// false for the flags, 0 for ATT_UserTotalPlayedTime and DateTime.MinValue for
    /// ATT_UserLastInteractTime.
    /// </summary>
    [DataContract(Name = "GameSettings", Namespace = "")]
    public class GameSettings
    {
        [DataMember(Name = "INFO_DisplayName")]
        public string INFO_DisplayName { get; set; }

        [DataMember(Name = "INFO_EntryGUID")]
        public Guid INFO_EntryGUID { get; set; }

        [DataMember(Name = "INFO_GameID")]
        public string INFO_GameID { get; set; }

        [DataMember(Name = "INFO_LaunchExe")]
        public string INFO_LaunchExe { get; set; }

        [DataMember(Name = "ATT_DisplayAlias")]
        public string ATT_DisplayAlias { get; set; }

        [DataMember(Name = "ATT_IsFavorite")]
        public bool ATT_IsFavorite { get; set; }

        [DataMember(Name = "ATT_IsOverlayON")]
        public bool ATT_IsOverlayON { get; set; }

        [DataMember(Name = "ATT_IsHidden")]
        public bool ATT_IsHidden { get; set; }

        [DataMember(Name = "ATT_IsHWBoostON")]
        public bool ATT_IsHWBoostON { get; set; }

        [DataMember(Name = "ATT_WorkingDirectory")]
        public string ATT_WorkingDirectory { get; set; }

        [DataMember(Name = "ATT_UserTotalPlayedTime")]
        public int ATT_UserTotalPlayedTime { get; set; }

        [DataMember(Name = "ATT_UserLastInteractTime")]
        public DateTime ATT_UserLastInteractTime { get; set; }

        [DataMember(Name = "ATT_UserLaunchParams")]
        public string ATT_UserLaunchParams { get; set; }

        public GameSettings() { }
    }

    /// <summary>
    /// Holds the info, identification, launch and detection values of one game, grouped by the
    /// Category attributes. Only members marked DataMember are serialized. The private fields in
    /// the Variables region are not marked, so their values travel only through the properties that
    /// wrap them. With no Order set, the serializer writes elements sorted alphabetically by Name,
    /// not in declaration order.
    /// </summary>
    [DataContract(Name = "GameSignature", Namespace = "")]
    public class GameSignature
    {
        #region Enumerations
        public enum BlacklistOptions : int
        {
            NONE = 0,
            IGNORED
        }
        /// <summary>
        /// DetectMethod runs from NONE 0 to STEAM_REGISTRY 11. NONE is also the value a new
        /// signature holds until one is assigned, as BlacklistOptions.NONE is for BlackListOption.
        /// </summary>
        public enum DetectMethod : int
        {
            NONE = 0,
            REGISTRY,
            REGISTRY_GAMEUX,
            REGISTRY_UNINSTALL,
            REGISTRY_DEFAULT,
            EXE_PATH,
            EXE_PATH_AUTODETECT,
            MANUAL,
            DEEP_SEARCH,
            STEAM_ID,
            STEAM_EXE,
            STEAM_REGISTRY
        }
        /// <summary>
        /// ALIAS through ENTRY_GUID carry explicit values 0 to 9. ALL is implicit, so it takes the
        /// next value, 10, and shifts if a member is inserted ahead of it.
        /// </summary>
        public enum GameAttribute : int
        {
            ALIAS = 0,
            HIDDEN_STATE = 1,
            FAVORITE_STATE = 2,
            OVERLAY_STATE = 3,
            HWBOOST_STATE = 4,
            WORKING_DIR = 5,
            TOTAL_PLAYED_TIME = 6,
            LAST_INTERACT_TIME = 7,
            LAUNCH_PARAMS = 8,
            ENTRY_GUID = 9,
            ALL
        }
        public enum GamePlatform : int
        {
            WINDOWS = 0,
            OSX,
            LINUX,
            OTHER
        }
        /// <summary>
        /// Values beyond UNKNOWN exist only in GameSourceEx, which is stored as a separate string
        /// member rather than in this field.
        /// </summary>
        public enum GameSource : int
        {
            DIRECT = 0,
            ORIGIN,
            STEAM,
            GAMEFLY,
            UNKNOWN
        }
        /// <summary>
        /// The first five members must keep the same names and values as GameSource (DIRECT 0 to
        /// UNKNOWN 4), because the SourceEx getter casts a GameSource number straight to this type.
        /// BATTLENET onward continue at 5 to 9.
        /// </summary>
        public enum GameSourceEx
        {
            DIRECT = 0,
            ORIGIN,
            STEAM,
            GAMEFLY,
            UNKNOWN,

            BATTLENET,
            UPLAY,
            NEXON,
            GOGGALAXY,
            GARENA
        }
        /// <summary>
        /// Unlike GameAttributeState, TRUE is 0 and FALSE is 1 here. A signature whose
        /// OverlayDefault was never set therefore reads as TRUE, and a cast between this enum and
        /// the FALSE = 0 enums inverts the meaning.
        /// </summary>
        public enum OverlayDefaultSetting : int
        {
            TRUE = 0,
            FALSE
        };
        #endregion

        #region Variables
        /// <summary>
        /// Plain backing fields for the properties below. All start at their defaults: null, false,
        /// Guid.Empty, DateTime.MinValue, and the zero member of each enum.
        /// </summary>
        string _defaultExe;
        string _alternativeExe;
        string _defaultExe32;
        string _defaultExe64;
        string _defaultFolder;
        string _defaultFolder32;
        string _defaultFolderExe;
        string _defaultFolderExe32;
        string _defaultInfo01;
        string _defaultInfo02;
        string _defaultSteamID;
        string _displayName;
        string _manufacturer;
        GameSource _source;
        string _version;
        /// <summary>
        /// The GameIcon setter only stores this reference and never disposes an icon it replaces.
        /// </summary>
        Icon _gameIcon;
        string _displayIconPath;
        Guid _entryGUID;
        Guid _gameGUID;
        string _gameID;
        GamePlatform _platform;
        string _machineID;
        string _launchParams;
        string _launchExe;
        string _launchUrl;
        string _launchHelper;
        string _launchHelperExcludables;
        string _runningExe;
        string _registryKey;
        string _registryPathKeyName;
        DetectMethod _detectMethod;
        DateTime _startTime;
        DateTime _stopTime;
        DateTime _lastInteractTime;
        string _processName;
        bool _overlayEnabled;
        string _overlayTrackingOption01;
        bool _hwBoostEnabled;
        string _gameInfo;
        string _gameInfoRIG;
        string _renderOptionDx9;
        BlacklistOptions _blackListOption;
        OverlayDefaultSetting _overlayDefault;
        #endregion

        #region Supports
        /// <summary>
        /// Private string holding SourceEx by its enum name. It is serialized under the name
        /// SourceEx, while the public SourceEx property has no DataMember, so the extended source
        /// travels as text beside the Source element.
        /// </summary>
        [DataMember(Name = "SourceEx")]
        string _sourceEx { get; set; }
        #endregion

        #region Public Interfaces
        /// <summary>
        /// Category and Description come from System.ComponentModel and only affect property-grid
        /// display. The number prefixes on category names make an alphabetical sort list the groups
        /// as 1, 2, 3, 4.
        /// </summary>
        [Category("1.Info")]
        [Description("Display name of the game")]
        [DataMember(Name = "DisplayName")]
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
        /// <summary>
        /// The XML element is spelled PlatForm. Keep that Name even if the property is renamed, or
        /// previously written data will no longer bind to it.
        /// </summary>
        [Category("1.Info")]
        [DataMember(Name = "PlatForm")]
        public GamePlatform PlatForm
        {
            get { return _platform; ; }
            set { _platform = value; }
        }
        [Category("1.Info")]
        [Description("Publisher of the game")]
        [DataMember(Name = "Manufacturer")]
        public string Manufacturer
        {
            get { return _manufacturer; ; }
            set { _manufacturer = value; }
        }
        [Category("1.Info")]
        [Description("How the game is acquired - Direct/Origin/Steam/Gamefly/Unknown")]
        [DataMember(Name = "Source")]
        public GameSource Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Not a DataMember itself; its value is persisted through _sourceEx. The getter prefers
        /// _sourceEx and falls back to Source, while the setter writes only _sourceEx. Once
        /// SourceEx has been set, later changes to Source no longer affect it.
        /// </summary>
        [Category("1.Info")]
        [Description("How the game is acquired - Direct/Origin/Steam/Gamefly/Unknown")]
        public GameSourceEx SourceEx
        {
            get {
                GameSourceEx result;
                // When no extended value is recorded, Source is reused by number: Source = STEAM
                // (2) yields GameSourceEx.STEAM. Otherwise the text is parsed case-sensitively, so
                // "UPLAY" gives UPLAY, a numeric string such as "7" gives NEXON, and unrecognized
                // text such as "steam" falls back to UNKNOWN.
                if (String.IsNullOrEmpty(_sourceEx))
                    result = (GameSourceEx)_source;
                else if (!Enum.TryParse<GameSourceEx>(_sourceEx, out result))
                    result = GameSourceEx.UNKNOWN;

                return result;
            }

            set {
                // Stores the member name, such as BATTLENET, which the getter parses back. A value
                // outside the enum is stored as its digits and, because TryParse accepts numeric
                // strings, comes back as that same number.
                string strValue = value.ToString();
                if ( _sourceEx != strValue)
                {
                    _sourceEx = strValue;
                }
            }
        }
        [Category("1.Info")]
        [Description("Current version of the game")]
        [DataMember(Name = "Version")]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        [Category("1.Info")]
        [Description("Hardware Boosting is enabled or not")]
        [DataMember(Name = "HWBoostEnabled")]
        public bool HWBoostEnabled
        {
            get { return _hwBoostEnabled; }
            set { _hwBoostEnabled = value; }
        }
        [Category("1.Info")]
        [Description("Overlay is enabled or not")]
        [DataMember(Name = "OverlayEnabled")]
        public bool OverlayEnabled
        {
            get { return _overlayEnabled; }
            set { _overlayEnabled = value; }
        }
        [Category("1.Info")]
        [Description("Option for tracking")]
        [DataMember(Name = "OverlayTrackingOption01")]
        public string OverlayTrackingOption01
        {
            get { return _overlayTrackingOption01; }
            set { _overlayTrackingOption01 = value; }
        }
        [Category("1.Info")]
        [Description("GameInfo - Xtrap or Direct Input")]
        [DataMember(Name = "GameInfo")]
        public string GameInfo
        {
            get { return _gameInfo; }
            set { _gameInfo = value; }
        }
        [Category("1.Info")]
        [Description("GameInfoRIG - Xtrap or Direct Input for RIG")]
        [DataMember(Name = "GameInfoRIG")]
        public string GameInfoRIG
        {
            get { return _gameInfoRIG; }
            set { _gameInfoRIG = value; }
        }
        [Category("1.Info")]
        [Description("Dx9 option")]
        [DataMember(Name = "RenderOptionDx9")]
        public string RenderOptionDx9
        {
            get { return _renderOptionDx9; }
            set { _renderOptionDx9 = value; }
        }
        [Category("1.Info")]
        [Description("Blacklist Option")]
        [DataMember(Name = "BlackListOption")]
        public BlacklistOptions BlackListOption
        {
            get { return _blackListOption; }
            set { _blackListOption = value; }
        }
        [Category("1.Info")]
        [Description("Default overlay setting")]
        [DataMember(Name = "OverlayDefault")]
        public OverlayDefaultSetting OverlayDefault
        {
            get { return _overlayDefault; }
            set { _overlayDefault = value; }
        }

        [Category("2.Identification")]
        [DataMember(Name = "EntryGUID")]
        public Guid EntryGUID
        {
            get { return _entryGUID; }
            set { _entryGUID = value; }
        }
        [Category("2.Identification")]
        [DataMember(Name = "GameGUID")]
        public Guid GameGUID
        {
            get { return _gameGUID; }
            set { _gameGUID = value; }
        }
        [Category("2.Identification")]
        [DataMember(Name = "GameID")]
        public string GameID
        {
            get { return _gameID; }
            set { _gameID = value; }
        }
        /// <summary>
        /// Browsable(false) only hides MachineID from property grids. It is still a DataMember and
        /// is written on serialization like every other member.
        /// </summary>
        [Category("2.Identification")]
        [Browsable(false)]
        [DataMember(Name = "MachineID")]
        public string MachineID
        {
            get { return _machineID; }
            set { _machineID = value; }
        }

        [Category("3.Launch Info")]
        [Description("Optional parameters for launching the game")]
        [DataMember(Name = "LaunchParams")]
        public string LaunchParams
        {
            get { return _launchParams; }
            set { _launchParams = value; }
        }
        [Category("3.Launch Info")]
        [Description("Verified exe path of the game")]
        [Browsable(true)]
        [DataMember(Name = "LaunchExe")]
        public string LaunchExe
        {
            get { return _launchExe; }
            set { _launchExe = value; }
        }
        [Category("3.Launch Info")]
        [Description("Verified URL of the steam game")]
        [Browsable(true)]
        [DataMember(Name = "LaunchUrl")]
        public string LaunchUrl
        {
            get { return _launchUrl; }
            set { _launchUrl = value; }
        }
        [Category("3.Launch Info")]
        [Description("Launch Helper for the game")]
        [Browsable(true)]
        [DataMember(Name = "LaunchHelper")]
        public string LaunchHelper
        {
            get { return _launchHelper; }
            set { _launchHelper = value; }
        }
        [Category("3.Launch Info")]
        [Description("Exclude these exes from Launch Helper's match criteria when manually adding games")]
        [Browsable(true)]
        [DataMember(Name = "LaunchHelperExcludables")]
        public string LaunchHelperExcludables
        {
            get { return _launchHelperExcludables; }
            set { _launchHelperExcludables = value; }
        }
        
        [Category("4.Detect Info")]
        [Description("Alternative exe of the game")]
        [DataMember(Name = "AlternativeExe")]
        public string AlternativeExe
        {
            get { return _alternativeExe; }
            set { _alternativeExe = value; }
        }
        [Category("4.Detect Info")]
        [Description("Default exe of the game")]
        [DataMember(Name = "DefaultExe")]
        public string DefaultExe
        {
            get { return _defaultExe; }
            set { _defaultExe = value; }
        }
        [Category("4.Detect Info")]
        [Description("Default 32bit exe of the game")]
        [DataMember(Name = "DefaultExe32")]
        public string DefaultExe32
        {
            get { return _defaultExe32; }
            set { _defaultExe32 = value; }
        }
        [Category("4.Detect Info")]
        [Description("Default 64bit exe of the game")]
        [DataMember(Name = "DefaultExe64")]
        public string DefaultExe64
        {
            get { return _defaultExe64; }
            set { _defaultExe64 = value; }
        }
        [Category("4.Detect Info")]
        [Description("Default folder where the game can be found")]
        [DataMember(Name = "DefaultFolder")]
        public string DefaultFolder
        {
            get { return _defaultFolder; }
            set { _defaultFolder = value; }
        }
        [Category("4.Detect Info")]
        [Description("Default folder where the game can be found")]
        [DataMember(Name = "DefaultFolder32")]
        public string DefaultFolder32
        {
            get { return _defaultFolder32; }
            set { _defaultFolder32 = value; }
        }
        [Category("4.Detect Info")]
        [Description("Default Parent Folder + Exe")]
        [DataMember(Name = "DefaultFolderExe")]
        public string DefaultFolderExe
        {
            get { return _defaultFolderExe; }
            set { _defaultFolderExe = value; }
        }
        [Category("4.Detect Info")]
        [Description("Default Parent Folder + Exe")]
        [DataMember(Name = "DefaultFolderExe32")]
        public string DefaultFolderExe32
        {
            get { return _defaultFolderExe32; }
            set { _defaultFolderExe32 = value; }
        }
        [Category("4.Detect Info")]
        [Description("File description")]
        [DataMember(Name = "DefaultInfo01")]
        public string DefaultInfo01
        {
            get { return _defaultInfo01; }
            set { _defaultInfo01 = value; }
        }
        [Category("4.Detect Info")]
        [Description("File description")]
        [DataMember(Name = "DefaultInfo02")]
        public string DefaultInfo02
        {
            get { return _defaultInfo02; }
            set { _defaultInfo02 = value; }
        }
        [Category("4.Detect Info")]
        [Description("Default Steam ID where the game can be found")]
        [DataMember(Name = "DefaultSteamID")]
        public string DefaultSteamID
        {
            get { return _defaultSteamID; }
            set { _defaultSteamID = value; }
        }
        [Category("4.Detect Info")]
        [Description("Running exeutable of the game")]
        [DataMember(Name = "RunningExe")]
        public string RunningExe
        {
            get { return _runningExe; }
            set { _runningExe = value; }
        }
        [Category("4.Detect Info")]
        [Description("Registry where the exe path of the game could be found")]
        [DataMember(Name = "RegistryKey")]
        public string RegistryKey
        {
            get { return _registryKey; }
            set { _registryKey = value; }
        }
        [Category("4.Detect Info")]
        [Description("Registry key name where the exe path of the game could be found")]
        [DataMember(Name = "RegistryPathKeyName")]
        public string RegistryPathKeyName
        {
            get { return _registryPathKeyName; }
            set { _registryPathKeyName = value; }
        }
        
        /// <summary>
        /// Declared among the detection members but grouped under 1.Info, because a property grid
        /// follows the Category attribute, not declaration order.
        /// </summary>
        [Category("1.Info")]
        [Description("Time when the item interact with user")]
        [DataMember(Name = "LastInteractTime")]
        public DateTime LastInteractTime
        {
            get { return _lastInteractTime; }
            set { _lastInteractTime = value; }
        }
        /// <summary>
        /// DetectingMethod and the members after it have no Category, so a property grid lists them
        /// under its default group. Browsable(true) matches the default and changes nothing.
        /// </summary>
        [Browsable(true)]
        [DataMember(Name = "DetectingMethod")]
        public DetectMethod DetectingMethod
        {
            get { return _detectMethod; }
            set { _detectMethod = value; }
        }
        [Browsable(true)]
        [DataMember(Name = "StartTime")]
        public DateTime StartTime
        {
            get { return _startTime ; }
            set { _startTime = value; }
        }
        [Browsable(true)]
        [DataMember(Name = "StopTime")]
        public DateTime StopTime
        {
            get { return _stopTime ; }
            set { _stopTime = value; }
        }
        [Browsable(true)]
        [DataMember(Name = "ProcessName")]
        public string ProcessName
        {
            get { return _processName; }
            set { _processName = value; }
        }
        /// <summary>
        /// Icon is not a data-contract class, so the serializer handles it through the
        /// ISerializable support of Icon itself.
        /// </summary>
        [Browsable(true)]
        [DataMember(Name = "GameIcon")]
        public Icon GameIcon
        {
            get { return _gameIcon; }
            set { _gameIcon = value; }
        }
        [Browsable(true)]
        [DataMember(Name = "DisplayIconPath")]
        public string DisplayIconPath
        {
            get { return _displayIconPath; }
            set { _displayIconPath = value; }
        }
        #endregion
    }
    
    /// <summary>
    /// Pairs a signature with a 32-bit process ID under the lower-case element names signature and
    /// pid. The nested GameSignature is written as a child element using its own contract.
    /// </summary>
    [DataContract(Name = "GameSignatureWithPid", Namespace = "")]
    public class GameSignatureWithPid
    {
        [DataMember(Name = "signature")]
        public GameSignature signature { get; set; }
        [DataMember(Name = "pid")]
        public UInt32 pid { get; set; }
    }

    [DataContract(Name = "GameLastPlayedInfo", Namespace = "")]
    public class GameLastPlayedInfo
    {
        /// <summary>
        /// Gives instances created with new a non-null GameInfo and a LastPlayedDateTime equal to
        /// DateTime.MinValue. The serializer skips this constructor, so a deserialized instance
        /// whose XML lacks the GameInfo element has GameInfo set to null.
        /// </summary>
        public GameLastPlayedInfo()
        {
            GameInfo = new GameInfo();
            LastPlayedDateTime = new DateTime();
        }

        [DataMember(Name = "GameInfo")]
        public GameInfo GameInfo { get; set; }

        [DataMember(Name = "LastPlayedDateTime")]
        public DateTime LastPlayedDateTime { get; set; }
    }
}
