using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// Data contract for a child process record, serialized with an empty XML namespace so the
    /// element names carry no namespace prefix. The Name values on this type and its members are
    /// the wire format. Renaming a property in C# is harmless, but changing a Name string breaks
    /// readers of existing data.
    /// </summary>
    [DataContract(Namespace = "", Name = "ChildStartPathPid")]
    public class ChildStartPathPid
    {
        /// <summary>
        /// The pid and path pair describes the child process. It is serialized under the lower-case
        /// names given here, not under the C# property names.
        /// </summary>
        [DataMember(Name = "pid")]
        public uint pid { get; set; }
        [DataMember(Name = "path")]
        public string path { get; set; }
        /// <summary>
        /// The gamePid and gamePath pair links the child process to a game process. Nothing here
        /// checks that the two pairs differ or that a path matches its pid.
        /// </summary>
        [DataMember(Name = "gamePid")]
        public uint gamePid { get; set; }
        [DataMember(Name = "gamePath")]
        public string gamePath { get; set; }
    }
    /// <summary>
    /// Metadata for one detected game, exchanged through DataContractSerializer. That serializer
    /// does not run constructors or property initializers when reading. Any member missing from the
    /// input is therefore left at its default: null for strings and lists, zero for numbers, false
    /// for flags, Guid.Empty, DateTime.MinValue, and the zero member of each enum.
    /// </summary>
    [DataContract(Namespace = "", Name = "GameExtendedInfo")]
    public class GameExtendedInfo
    {
        #region Genre enum

        /// <summary>
        /// game genre enum
        /// </summary>
        public enum GameGenre_T
        {
            /// <summary>
            /// action
            /// </summary>
            ACTION,            
            /// <summary>
            /// action adventure
            /// </summary>
            ACTION_ADVENTURE,
            /// <summary>
            /// adventure
            /// </summary>
            ADVENTURE,
            /// <summary>
            /// role playing
            /// </summary>
            ROLE_PLAYING,
            /// <summary>
            /// simulation
            /// </summary>
            SIMULATION,
            /// <summary>
            /// strategy
            /// </summary>
            STRATEGY,
            /// <summary>
            /// MMO role playing
            /// </summary>
            MMO_ROLE_PLAYING,
            /// <summary>
            /// other
            /// </summary>
            OTHER,
        }
        #endregion

        #region PaymentModel enum
        /// <summary>
        /// representation of payment model
        /// </summary>
        public enum PaymentModel_T
        {
            /// <summary>
            /// purchase required flag (must the user pay an up-front cost to license the title)
            /// </summary>
            PURCHASE_REQUIRED,
            /// <summary>
            /// free to play flag (games detected as free to play titles)
            /// </summary>
            FREE_TO_PLAY,
            /// <summary>
            ///  subscription required (must the user pay a recurring subscription to play the title)
            /// </summary>
            SUBSCRIPTION_REQUIRED,
        }
        #endregion

        #region RatingESRB enum
        /// <summary>
        /// ESRB rating enum
        /// </summary>
        public enum RatingESRB_T
        {
            /// <summary>
            /// rating not available
            /// </summary>
            UNKNOWN,
            /// <summary>
            /// early childhood (ESRB)
            /// </summary>
            EARLY_CHILDHOOD,
            /// <summary>
            /// everyone
            /// </summary>
            EVERYONE,
            /// <summary>
            /// everyone 10+
            /// </summary>
            EVERYONE_10,
            /// <summary>
            /// Teen
            /// </summary>
            TEEN,
            /// <summary>
            /// mature
            /// </summary>
            MATURE,
            /// <summary>
            /// adults only
            /// </summary>
            ADULTS_ONLY,
            /// <summary>
            /// rating pending
            /// </summary>
            RATING_PENDING,
        }
        #endregion

        #region RatingPEGIAge enum
        /// <summary>
        /// PEGI Rating
        /// </summary>
        public enum RatingPEGIAge_T
        {
            /// <summary>
            /// rating not available
            /// </summary>
            UNKNOWN,
            /// <summary>
            ///  3, suitable for all age group with exception of some violence 
            /// </summary>
            THREE,
            /// <summary>
            /// 7, mild violence or non-realistic violence 
            /// </summary>
            SEVEN,
            /// <summary>
            /// 12, mild violence toward fantasy characters, mild inappropriate language or crude sexual references
            /// </summary>
            TWELVE,
            /// <summary>
            /// 16, gambling
            /// </summary>
            SIXTEEN,
            /// <summary>
            /// 18, gross violence, adult sex 
            /// </summary>
            EIGHTEEN,
        }
        #endregion

        #region RatingPEGIDesc enum
        /// <summary>
        /// PEGI rating descriptors.
        /// </summary>
        public enum RatingPEGIDesc_T
        {
            /// <summary>
            /// rating not available
            /// </summary>
            UNKNOWN,
            /// <summary>
            /// violence, includes scenes of graphic physical violence against each other (lethal or non-lethal) or against non-thinking targets
            /// </summary>
            VIOLENCE,
            /// <summary>
            /// strong language
            /// </summary>
            BAD_LANGUAGE,
            /// <summary>
            /// fear or scenes which may scare small children
            /// </summary>
            FEAR,
            /// <summary>
            /// adult sex or nudity
            /// </summary>
            SEX,
            /// <summary>
            /// drugs or alcohol
            /// </summary>
            DRUGS,
            /// <summary>
            /// real or virtual gamble
            /// </summary>
            GAMBLING,
            /// <summary>
            /// offensive racial stereotypes or similar
            /// </summary>
            DISCRIMINATION,
            /// <summary>
            /// online gaming
            /// </summary>
            ONLINE,
        }
        #endregion

        #region SupportingDevices enum
        /// <summary>
        /// control devices that are supported.
        /// </summary>
        public enum SupportingDevices_T
        {
            /// <summary>
            /// not available
            /// </summary>
            UNKNOWN,
            /// <summary>
            /// supports x input
            /// </summary>
            X_INPUT,
            /// <summary>
            /// supports direct input
            /// </summary>
            DIRECT_INPUT,
            /// <summary>
            /// steering wheel
            /// </summary>
            STEERING_WHEEL,
            /// <summary>
            /// flight stick
            /// </summary>
            FLIGHT_STICK,
            /// <summary>
            /// ixtelin input
            /// </summary>
            R_INPUT,
        }
        #endregion

        #region ControlDevices enum

        /// <summary>
        /// suggested control device to use.
        /// </summary>
        public enum ControlDevices_T
        {
            /// <summary>
            /// not available
            /// </summary>
            UNKNOWN,
            /// <summary>
            /// use gamepad
            /// </summary>
            GAMEPAD,
            /// <summary>
            /// use keyboard/mouse
            /// </summary>
            KEYBOARD_MOUSE,
            /// <summary>
            /// use steering wheel/driving wheel
            /// </summary>
            STEERING_WHEEL,
            /// <summary>
            /// use flighstick
            /// </summary>
            FLIGHT_STICK,
            /// <summary>
            /// use touch screen
            /// </summary>
            TOUCH_SCREEN,
        }
        #endregion

        #region DirectX enum

        /// <summary>
        /// preferred DirectX to use
        /// </summary>
        public enum DirectX_T
        {
            /// <summary>
            /// not available
            /// </summary>
            UNKNOWN,
            /// <summary>
            /// use DX9
            /// </summary>
            DX9,
            /// <summary>
            /// use DX10
            /// </summary>
            DX10,
            /// <summary>
            /// use DX11
            /// </summary>
            DX11,
        }
        #endregion

        #region scanning data

        /// <summary>
        /// No member sets IsRequired, so an input without this element still deserializes. The
        /// display name then stays null.
        /// </summary>
        [DataMember(Name = "_DisplayName")]
        [Browsable(true)]
        [Description("Display name of the game")]
        public string _DisplayName { get; set; }

        /// <summary>
        /// Elements are written in order of their data member names, not in declaration order.
        /// Moving properties around in this file leaves the serialized layout unchanged.
        /// </summary>
        [DataMember(Name = "_EntryGUID")]
        [Browsable(true)]
        [Description("Entry GUID of the game")]
        public Guid _EntryGUID { get; set; }
        #endregion // scanning data

        #region Common
        /// <summary>
        /// The game ID is a free-form string. This type imposes no format on it and no link to
        /// _EntryGUID.
        /// </summary>
        [DataMember(Name = "_GameID")]
        [Browsable(true)]
        [Description("Game ID of the game")]
        public string _GameID { get; set; }
        #endregion

        #region Display Name & Help
        /// <summary>
        /// The nested enums have no data contract attributes, so they travel as member names.
        /// Renaming or removing an enum member breaks existing data, while reordering only changes
        /// the numeric values. GameGenre_T has no UNKNOWN member, so a record whose genre was never
        /// set reads as ACTION.
        /// </summary>
        [DataMember(Name = "Genre")]
        [Browsable(true)]
        [Description("Genre of the game")]
        public GameGenre_T Genre { get; set; }
        #endregion    // Display Name & Help

        #region Game copy info

        /// <summary>
        /// Expansion and ExpansionOfGUID are independent members. Setting the flag does not require
        /// a GUID, and the GUID is not cleared when the flag is false.
        /// </summary>
        [DataMember(Name = "Expansion")]
        [Browsable(true)]
        [Description("Expansion pack – is the game an expansion of another title")]
        public bool Expansion { get; set; }

        /// <summary>
        /// References another game by GUID. Guid.Empty is the value whenever the element is absent.
        /// </summary>
        [DataMember(Name = "ExpansionOfGUID")]
        [Browsable(true)]
        [Description("Expansion game signature – GUID to the game for which this game is an expansion")]
        public Guid ExpansionOfGUID { get; set; }

        [DataMember(Name = "SpecialEdition")]
        [Browsable(true)]
        [Description("Special edition – is the game a special edition of another title")]
        public bool SpecialEdition { get; set; }

        /// <summary>
        /// The wire name ends in "Guid", unlike "ExpansionOfGUID". Clients must use each spelling
        /// exactly as written.
        /// </summary>
        [DataMember(Name = "SpecialEditionOfGuid")]
        [Browsable(true)]
        [Description("Special edition – GUID to the game of which this game is a special edition)")]
        public Guid SpecialEditionOfGuid { get; set; }

        /// <summary>
        /// PurchaseRequired and SubscriptionRequired are stored separately from PaymentModel.
        /// Nothing here keeps the three consistent.
        /// </summary>
        [DataMember(Name = "PurchaseRequired")]
        [Browsable(true)]
        [Description("Purchase required flag (must the user pay an up-front cost to license the title))")]
        public bool PurchaseRequired { get; set; }

        [DataMember(Name = "SubscriptionRequired")]
        [Browsable(true)]
        [Description("Subscription required flag (must the user pay a recurring subscription to play the title)")]
        public bool SubscriptionRequired { get; set; }

        [DataMember(Name = "InGameTransaction")]
        [Browsable(true)]
        [Description("In-game transactions flag (does the game support in-game transactions)")]
        public bool InGameTransaction { get; set; }

        [DataMember(Name = "InGameVirtualCurrency")]
        [Browsable(true)]
        [Description("In-game virtual currency flag (does the game support in-game virtual currency)")]
        public bool InGameVirtualCurrency { get; set; }

        [DataMember(Name = "URLSignUp")]
        [Browsable(true)]
        [Description("URL to sign up for and manage a game account")]
        public string URLSignUp { get; set; }

        [DataMember(Name = "URLGameTime")]
        [Browsable(true)]
        [Description("URL to add game time")]
        public string URLGameTime { get; set; }

        [DataMember(Name = "URLAddVirtualCurrency")]
        [Browsable(true)]
        [Description("URL to add virtual currency")]
        public string URLAddVirtualCurrency { get; set; }


        /// <summary>
        /// PaymentModel_T has no UNKNOWN member. An unset payment model therefore reads as
        /// PURCHASE_REQUIRED.
        /// </summary>
        [DataMember(Name = "PaymentModel")]
        [Browsable(true)]
        [Description("Payment model including “Free to play”, “Subscription-based”, and “Purchase”")]
        public PaymentModel_T PaymentModel { get; set; }

        [DataMember(Name = "AchievementsSupported")]
        [Browsable(true)]
        [Description("Achievements support")]
        public bool AchievementsSupported { get; set; }

        [DataMember(Name = "AchievementsType")]
        [Browsable(true)]
        [Description("Type of achievements supported (by 3rd party service) ")]
        public string AchievementsType { get; set; }

        #endregion // Game copy info

        #region Rating
        [DataMember(Name = "Rating_ESRB")]
        [Browsable(true)]
        [Description("ESRB Rating")]
        public RatingESRB_T Rating_ESRB { get; set; }

        [DataMember(Name = "Rating_ESRB_Reason")]
        [Browsable(true)]
        [Description("ESRB Rating reason")]
        public string Rating_ESRB_Reason { get; set; }

        /// <summary>
        /// UNKNOWN is the zero member of RatingPEGIAge_T, so an absent rating reads as UNKNOWN
        /// rather than as an age.
        /// </summary>
        [DataMember(Name = "Rating_PEGI_Age")]
        [Browsable(true)]
        [Description("PEGI Rating Age")]
        public RatingPEGIAge_T Rating_PEGI_Age { get; set; }

        /// <summary>
        /// RatingPEGIDesc_T is not a flags enum, so this member holds one descriptor per game.
        /// </summary>
        [DataMember(Name = "Rating_PEGI_Desc")]
        [Browsable(true)]
        [Description("PEGI Rating ")]
        public RatingPEGIDesc_T Rating_PEGI_Desc { get; set; }

        [DataMember(Name = "Rating_PEGI_Reason")]
        [Browsable(true)]
        [Description("PEGI Rating reason")]
        public string Rating_PEGI_Reason { get; set; }
        #endregion // Rating

        /// <summary>
        /// An absent release date deserializes as DateTime.MinValue. The DateTime kind is carried
        /// through serialization, so local and UTC values round-trip as different kinds.
        /// </summary>
        [DataMember(Name = "ReleaseDate")]
        [Browsable(true)]
        [Description("Release date")]
        public DateTime ReleaseDate { get; set; }

        // Language
        [DataMember(Name = "LangSupported")]
        [Browsable(true)]
        [Description("Languages supported")]
        public List<String> LangSupported { get; set; }

        /// <summary>
        /// Both language lists may be null after deserialization. Callers must check for null
        /// before enumerating.
        /// </summary>
        [DataMember(Name = "LanguagesSupportedWithFullAudio")]
        [Browsable(true)]
        [Description("Languages supported with full audio support")]
        public List<String> LanguagesSupportedWithFullAudio { get; set; }
        // Language

        #region Documentation
        [DataMember(Name = "URLHelpFiles")]
        [Browsable(true)]
        [Description("Storage of the electronic documentation such as game manuals and help files")]
        public string URLHelpFiles { get; set; }
        [DataMember(Name = "URLDocuments")]
        [Browsable(true)]
        [Description("Links to a web-based location for all electronic documentation if the electronic documentation is not directly stored within the database")]
        public string URLDocuments { get; set; }
        [DataMember(Name = "URLGameInstaller")]
        [Browsable(true)]
        [Description("Link to a location for downloading the game installer")]
        public string URLGameInstaller { get; set; }
        #endregion // Documentation

        #region Game playing 
        [DataMember(Name = "NumOfPlayers")]
        [Browsable(true)]
        [Description("Number of players")]
        public int NumOfPlayers { get; set; }

        [DataMember(Name = "OnLineMultiplayer")]
        [Browsable(true)]
        [Description("Online multiplayer")]
        public bool OnLineMultiplayer { get; set; }

        [DataMember(Name = "OfflineMultiplayer")]
        [Browsable(true)]
        [Description("Offline multiplayer (mode requiring no internet connection for multi-player gaming)")]
        public bool OfflineMultiplayer { get; set; }

        /// <summary>
        /// Devices the game supports. The element may be absent, leaving null, and nothing here
        /// removes duplicates.
        /// </summary>
        [DataMember(Name = "SupportingDevices")]
        [Browsable(true)]
        [Description("Devices that are supported")]
        public List<SupportingDevices_T> SupportingDevices { get; set; }

        [DataMember(Name = "SuggestingDevices")]
        [Browsable(true)]
        [Description("Suggesting Devices")]
        public List<ControlDevices_T> SuggestingDevices { get; set; }

        [DataMember(Name = "IxtelinCoreSupported")]
        [Browsable(true)]
        [Description("Ixtelin Core in-game overlay supported")]
        public bool IxtelinCoreSupported { get; set; }

        [DataMember(Name = "IxtelinVirtualKeyboardSupported")]
        [Browsable(true)]
        [Description("Ixtelin virtual keyboard supported")]
        public bool IxtelinVirtualKeyboardSupported { get; set; }

        [DataMember(Name = "IxtelinVirtualGamepadSupported")]
        [Browsable(true)]
        [Description("Ixtelin virtual gamepad supported")]
        public bool IxtelinVirtualGamepadSupported { get; set; }

        /// <summary>
        /// The wire name is "PreferGameModeEnabled" while the property is PreferGameModeEnable.
        /// Serialized data must use the Name string, and property-grid code uses the property name.
        /// </summary>
        [DataMember(Name = "PreferGameModeEnabled")]
        [Browsable(true)]
        [Description("Game Mode enabled")]
        public bool PreferGameModeEnable { get; set; }

        /// <summary>
        /// An absent value reads as UNKNOWN, the zero member of DirectX_T.
        /// </summary>
        [DataMember(Name = "PreferDx")]
        [Browsable(true)]
        [Description("Prefer Dx")]
        public DirectX_T PreferDx { get; set; }

        [DataMember(Name = "PreferControlDevice")]
        [Browsable(true)]
        [Description("Prefer Control Device")]
        public ControlDevices_T PreferControlDevice { get; set; }


        /// <summary>
        /// Start and stop times are plain ints, and this type does not relate them to
        /// LastSessionDuration. A stop time before the start time is not rejected.
        /// </summary>
        [DataMember(Name = "StartTime")]
        [Browsable(true)]
        [Description("Start Time")]
        public int StartTime { get; set; }

        [DataMember(Name = "StopTime")]
        [Browsable(true)]
        [Description("StopTime")]
        public int StopTime { get; set; }

        [DataMember(Name = "LastSessionDuration")]
        [Browsable(true)]
        [Description("Last Session Duration")]
        public int LastSessionDuration { get; set; }

        /// <summary>
        /// The session time totals are stored as given, not computed here. Nothing checks that the
        /// 30-day total is within the 90-day, yearly and all-time totals.
        /// </summary>
        [DataMember(Name = "Last30DaysSessionTime")]
        [Browsable(true)]
        [Description("Last 30 days session time total")]
        public int Last30DaysSessionTime { get; set; }

        [DataMember(Name = "Last90DaysSessionTime")]
        [Browsable(true)]
        [Description("Last 90 days session time total")]
        public int Last90DaysSessionTime { get; set; }

        [DataMember(Name = "Last1YearSessionTime")]
        [Browsable(true)]
        [Description("Last 1 year session time total")]
        public int Last1YearSessionTime { get; set; }

        [DataMember(Name = "AllTimeSessionTime")]
        [Browsable(true)]
        [Description("All time session time total")]
        public int AllTimeSessionTime { get; set; }
        #endregion
    }
}
