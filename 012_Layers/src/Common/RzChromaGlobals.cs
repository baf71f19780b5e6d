/*
 * Holds the shared definitions that the parsers and layer code rely on. These are the XML element,
 * attribute and value names they match, the starlight duration ticks mapped to times in both
 * directions, and the folder paths built from a data root and a resources root. PathDefines sets
 * both roots once, when it is first touched, from RzChromaCoreManagerSettings, so demo mode must
 * be chosen before any path is requested. The remaining types are small holders: a key position
 * tied to a group, an end rule carrying a fraction, a bool that records whether it was set, and a
 * lookup from key ids to short captions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixtelin.DataTracking.Logs;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Common
{
    /// <summary>
    /// Names used when reading and writing the XML files. LINQ to XML compares names
    /// case-sensitively, so each string must match the spelling in the file exactly.
    /// </summary>
    public static class XMLDefines
    {
        public static readonly string XMLV_CURRENTDATAVERSION = "1.49";

        // Layout Elements
        public static readonly string XMLE_KEYBOARDITEM = "KEYBOARDITEM";
        public static readonly string XMLE_KBDKEYLED = "KBDKEYLED";
        public static readonly string XMLE_SPNGN = "SPNGN";
        public static readonly string XMLE_RECT = "RECT";
        public static readonly string XMLE_POINT = "POINT";
        public static readonly string XMLE_LEDTMPL = "LEDTMPL";
        
        // Led Matrix Elements
        public static readonly string XMLE_LEDKEYMATRIX = "LedKeyMatrix";
        public static readonly string XMLE_LEDKEY = "LEDKEY";
        /// <summary>
        /// Differs from XMLE_LEDKEY only in letter case. The matrix deserializer matches key
        /// elements against this mixed-case form, so an upper-case LEDKEY element in that file is
        /// ignored.
        /// </summary>
        public static readonly string XMLE_LEDKEY_CC = "LedKey";
        public static readonly string XMLE_LEDKEYOVERRIDES = "LedKeyOverrides";

        //Led Key Preset Elements
        public static readonly string XMLE_LEDKEYPRESETS = "LedKeyPresets";
        /// <summary>
        /// Singular despite the constant's name: each child of LedKeyPresets with this name is one
        /// caption together with its list of keys.
        /// </summary>
        public static readonly string XMLE_PRESETS = "Preset";

        //Color Element
        public static readonly string XMLE_RED = "Red";
        public static readonly string XMLE_GREEN = "Green";
        public static readonly string XMLE_BLUE = "Blue";

        //Layer XML Defines
        public static readonly string XMLE_LAYERKEY = "LayerKey";
        public static readonly string XMLE_BKFILE = "BkFile";
        public static readonly string XMLE_LAYERKEYS = "LayerKeys";
        public static readonly string XMLE_GROUPS = "Groups";

        //Effects XML Defines
        public static readonly string XMLE_TIERS = "Tiers";
        public static readonly string XMLE_EFXRIPPLE = "EfxRipple";
        public static readonly string XMLE_EFXWAVE = "EfxWave";
        public static readonly string XMLE_EFXBREATHING = "EfxBreathing";
        public static readonly string XMLE_EFXREACTIVE = "EfxReactive";
        public static readonly string XMLE_EFXSTATIC = "EfxStatic";
        public static readonly string XMLE_EFXSPECTRUM = "EfxSpectrum";
        public static readonly string XMLE_EFXSTARLIGHT = "EfxStarlight";
        public static readonly string XMLE_EFXFIRE = "EfxFire";
        public static readonly string XMLE_TIER = "Tier";
        public static readonly string XMLE_UUID = "UUID";
        public static readonly string XMLE_RGBLAYER = "RGBLayer";
        public static readonly string XMLE_WIDTH = "Width";
        public static readonly string XMLE_SPEED = "Speed";
        public static readonly string XMLE_PAUSE = "Pause";
        public static readonly string XMLE_ANGLE = "Angle";
        public static readonly string XMLE_SPLIT = "Split";        
        public static readonly string XMLE_TRIGGER = "Trigger";
        public static readonly string XMLE_END = "End";
        public static readonly string XMLE_REPEATS = "Repeats";
        public static readonly string XMLE_COLOR = "Color";
        public static readonly string XMLE_GROUP = "Group";
        public static readonly string XMLE_PATTERN = "Pattern";
        public static readonly string XMLE_STOP = "Stop";
        public static readonly string XMLE_VERSION = "Version";
        public static readonly string XMLE_STOPS = "Stops";
        public static readonly string XMLE_DURATION = "Duration";
        public static readonly string XMLE_DEVICETYPE = "DeviceType";
        public static readonly string XMLE_PID = "PID";
        public static readonly string XMLE_IMPORTDEVICELIST = "ImportDeviceList";
        public static readonly string XMLE_MODE = "Mode";


        //Layout XML Attributes
        public static readonly string XMLA_NAME = "name";
        public static readonly string XMLA_KBDEFID = "kbddefid";
        public static readonly string XMLA_MAPPINGID = "mappingid";
        public static readonly string XMLA_LEFT = "left";
        public static readonly string XMLA_TOP = "top";
        public static readonly string XMLA_RIGHT = "right";
        public static readonly string XMLA_BOTTOM = "bottom";
        public static readonly string XMLA_X = "x";
        public static readonly string XMLA_Y = "y";

        //Layer XML Attributes
        public static readonly string XMLA_ID = "id";
        public static readonly string XMLA_CAPTION = "caption";

        //Led Matrix XML Attributes
        public static readonly string XMLA_ROW = "row";
        public static readonly string XMLA_COLUMN = "column";
        public static readonly string XMLA_OVERRIDEROW = "overriderow";
        public static readonly string XMLA_OVERRIDECOL = "overridecol";
        public static readonly string XMLA_LAYOUT = "layout";
        public static readonly string XMLA_OVERRIDE = "override";

        //Led Tier XML Attributes
        public static readonly string XMLA_EFFECT = "effect";
        public static readonly string XMLA_ENABLED = "enabled";
        public static readonly string XMLA_LEVEL = "level";

        //Led Effect XML Attributes
        public static readonly string XMLA_RANDOM = "random";
        public static readonly string XMLA_MARKER = "marker";
        public static readonly string XMLA_VERSION = "version";
        public static readonly string XMLA_TEMPLATE = "template";

		//XML Values
        public static readonly String XMLV_ALL = "ALL";
        public static readonly String XMLV_KEYPRESS = "KEYPRESS";
        public static readonly String XMLV_AUTO = "AUTO";
        public static readonly String XMLV_ENDAFTER = "ENDAFTER";
        public static readonly String XMLV_NEVER = "NEVER";
        public static readonly String XMLV_CUSTOM = "CUSTOM";
    }

    public static class RzChromaDefaults
    {
        public static readonly string PATTERNID = "MONOCHROME";
        public static readonly string PATTERNID_RIPPLE = "SPECTRUM_RIPPLE";
        public static readonly string PATTERNID_WAVE = "SPECTRUM_WAVE";

        /// <summary>
        /// Maps each of the 13 starlight ticks to a duration. The times rise by 200 from 500 at
        /// TICK_1 to 2700 at TICK_12, then by 300 to 3000 at TICK_13.
        /// </summary>
        public static readonly Dictionary<RzDurationStarlightTicks, int> DURATIONSTARLIGHT_MAP = new Dictionary<RzDurationStarlightTicks, int>
        {
            { RzDurationStarlightTicks.TICK_1, 500 },
            { RzDurationStarlightTicks.TICK_2, 700 },
            { RzDurationStarlightTicks.TICK_3, 900 },
            { RzDurationStarlightTicks.TICK_4, 1100 },
            { RzDurationStarlightTicks.TICK_5, 1300 },
            { RzDurationStarlightTicks.TICK_6, 1500 },
            { RzDurationStarlightTicks.TICK_7, 1700 },
            { RzDurationStarlightTicks.TICK_8, 1900 },
            { RzDurationStarlightTicks.TICK_9, 2100 },
            { RzDurationStarlightTicks.TICK_10, 2300 },
            { RzDurationStarlightTicks.TICK_11, 2500 },
            { RzDurationStarlightTicks.TICK_12, 2700 },
            { RzDurationStarlightTicks.TICK_13, 3000 },
        };

        /// <summary>
        /// Looks the tick up in the map. An enum value outside the 13 listed entries returns 0
        /// rather than throwing; for example, TICK_4 gives 1100.
        /// </summary>
        public static int GetDurationTime(RzDurationStarlightTicks durationIndex)
        {
            int durationTime;
            if (DURATIONSTARLIGHT_MAP.TryGetValue(durationIndex, out durationTime))
            {
                return durationTime;
            }

            return 0;
        }

        /// <summary>
        /// Reverse lookup by exact value match: 1100 gives TICK_4. A time between steps, such as
        /// 1200, matches nothing and yields default(RzDurationStarlightTicks), so callers must pass
        /// one of the mapped times rather than a rounded one.
        /// </summary>
        public static RzDurationStarlightTicks GetDurationIndex(int durationTime)
        {
            RzDurationStarlightTicks key = DURATIONSTARLIGHT_MAP.Where(pair => pair.Value == durationTime).
                Select(pair => pair.Key).FirstOrDefault();

            if (key != default(RzDurationStarlightTicks))
            {
                return key;
            }
            return default(RzDurationStarlightTicks);
        }
    }

    public static class PathDefines
    {
        /// <summary>
        /// The initializer runs before the static constructor body, so this "" and the one below
        /// are overwritten before any caller can read them.
        /// </summary>
        public static string ApplicationDataPath = "";
        public static string ApplicationResourcesPath = ""; //* ApplicationFolderPath + Resources



        //Path Where Binaries Sit as Published:
        public static readonly string BIN_PATH          = "bin";

        //Data and Resources Paths:
        public static readonly string SKINS_PATH        = "skins"; //Where are UI skins stored

        public static readonly string UIXML_PATH        = "UIXml";
        public static readonly string LAYOUTS_PATH      = "Layouts";
        public static readonly string TEMPLATES_PATH    = "Templates"; //Where are the original LED templates stored (the ones that ship)

        /// <summary>
        /// Must stay declared above TEMPLATE_SUBDIR. Static initializers run in text order and the
        /// array copies this field's value when it is built, so moving this line below would put
        /// null into the array.
        /// </summary>
        private static readonly string TEMPLATES_GENRE_PATH = "genre_specific";

        //Data and Resources Files:
        public static readonly string LEDMATRIX_FILE    = "LedKeyMatrix.xml";
        public static readonly string LEDKEYPRESETS_FILE= "LedKeyPresets.xml";

        public static readonly string PRESETPATTERNS_FILE = "PresetPatterns.xml";
        public static readonly string IMPORTDEVICELIST_FILE = "ImportDeviceList.xml";


        //Main Folders:
        private static readonly string DATA_FOLDER         = "Data";
        private static readonly string RESOURCES_FOLDER    = "Resources";

        //Within Folders:
        private static readonly string COMMON_FOLDER         = "Common";

        //Within DATA:
        private static readonly string DEVICES_FOLDER        = "Devices";
        private static readonly string STAGING_FOLDER        = "Staging"; //Where are packages prepared for install

        //Within DATA and RESOURCES:
        private static readonly string BIN_FOLDER            = "bin";

        //Within RESOURCES:
        private static readonly string TEMP_FOLDER           = "Temp";
        private static readonly string IMPORT_FOLDER         = "Import";
        private static readonly string EXPORT_FOLDER         = "Export";

        /// <summary>
        /// Subfolders of a product's Templates folder that GetTemplateList scans. The hash code of
        /// each entry becomes the TemplateType of every template found in that folder.
        /// </summary>
        public static readonly string[] TEMPLATE_SUBDIR = { TEMPLATES_GENRE_PATH };

        /// <summary>
        /// Runs once, before the first use of any PathDefines member, and reads IsDemoMode at that
        /// moment; setting IsDemoMode later does not move the data root. In demo mode data lives in
        /// a Data folder beside the executing assembly; otherwise it lives under the machine-wide
        /// common application data folder in two fixed subfolders. Resources always sit in a
        /// Resources folder beside the assembly.
        /// </summary>
        static PathDefines()
        {
            // Setup path for Application Data
            if (RzChromaCoreManagerSettings.IsDemoMode)
            {
                ApplicationDataPath = Path.Combine(RzChromaCoreManagerSettings.ApplicationFolderPath, DATA_FOLDER);
            }
            else
            {
                var commonProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                ApplicationDataPath = Path.Combine(commonProgramData, "Ixtelin", "Synapse");
            }

            // Setup path for Application Resources
            ApplicationResourcesPath = Path.Combine(RzChromaCoreManagerSettings.ApplicationFolderPath, RESOURCES_FOLDER);
        }

        /// <summary>
        /// Builds data root/Devices/subDirectory. Path.Combine drops the earlier parts when a later
        /// argument is rooted, so subDirectory, and deviceName in the overloads below, must be
        /// relative names.
        /// </summary>
        public static string GetDeviceDataDirectory(String subDirectory)
        {
            return Path.Combine(ApplicationDataPath, DEVICES_FOLDER, subDirectory);
        }

        /// <summary>
        /// Same root as the one-argument form with a device folder in between. For example, device
        /// "Kbd" and subdirectory "UIXml" give &lt;data&gt;/Devices/Kbd/UIXml, the path
        /// RzKeyboardViewDeserializer builds its layout path on.
        /// </summary>
        public static String GetDeviceDataDirectory(String deviceName, String subDirectory)
        {
            return Path.Combine(ApplicationDataPath, DEVICES_FOLDER, deviceName, subDirectory);
        }

        /// <summary>
        /// Resources-root counterpart of GetDeviceDataDirectory. RzLedTemplateDeserializer reads a
        /// product's template folders from here.
        /// </summary>
        public static String GetResourcesDataFolder(String deviceName, String subDirectory)
        {
            return System.IO.Path.Combine(ApplicationResourcesPath, DEVICES_FOLDER, deviceName, subDirectory);
        }

        public static String GetCommonFolder()
        {
            return Path.Combine(ApplicationResourcesPath, COMMON_FOLDER);
        }

        public static String GetTempFolder()
        {
            return Path.Combine(ApplicationResourcesPath, TEMP_FOLDER);
        }

        public static String GetTempImportFolder()
        {
            return Path.Combine(ApplicationResourcesPath, TEMP_FOLDER, IMPORT_FOLDER);
        }

        public static String GetTempExportFolder()
        {
            return Path.Combine(ApplicationResourcesPath, TEMP_FOLDER, EXPORT_FOLDER);
        }

        /// <summary>
        /// Sits under the resources root, not the data root. Both the matrix and presets
        /// deserializers load their XML files from this folder.
        /// </summary>
        public static String GetBinFolder()
        {
            return Path.Combine(ApplicationResourcesPath, DEVICES_FOLDER, BIN_FOLDER);
        }

        /// <summary>
        /// Unlike the temp folders, staging sits under the data root, so outside demo mode it is
        /// not inside the application folder.
        /// </summary>
        public static String GetStagingFolder()
        {
            return Path.Combine(ApplicationDataPath, DEVICES_FOLDER,STAGING_FOLDER);
        }

    }

    /// <summary>
    /// Keep track of all keys that belong to a group
    /// Helper Object Class (no singleton)
    /// </summary>
    public class LayerKeyItem
    {
        /// <summary>
        /// Grid position of the key: X holds the column and Y holds the row, as the second
        /// constructor assigns them.
        /// </summary>
        public KeyboardDefines.LEDMATRIX Matrix = new KeyboardDefines.LEDMATRIX();
        /// <summary>
        /// Stays -1 unless the three-argument constructor or a caller stores a group id.
        /// </summary>
        public int GroupId = -1;

        public LayerKeyItem()
        {
        }

        /// <summary>
        /// Parameters come in row, col order but are stored as Y then X, so swapping the arguments
        /// moves the key to the transposed position.
        /// </summary>
        public LayerKeyItem(int row, int col, int groupid)
        {
            this.Matrix.Y = row;
            this.Matrix.X = col;
            this.GroupId = groupid;
        }
    }

    public class EndProperty
    {
        public RzEndTypes EndType = RzEndTypes.NEVER;
        /// <summary>
        /// The value is a fraction, so 0.5 stands for 50%; the defaults here are replaced by
        /// whatever the constructor receives.
        /// </summary>
        public double DoubleValue = 0.0;//normalized value from 0 to 1 (i.e. [0-100%])

        public EndProperty(RzEndTypes endtype, double value)
        {
            this.EndType = endtype;
            this.DoubleValue = value;
        }

        /// <summary>
        /// Static rather than instance so that a null source can be passed. It returns null for
        /// null instead of throwing; otherwise it returns a new object with the same two values.
        /// </summary>
        public static EndProperty Clone(EndProperty source)
        {
            if (source == null)
            {
                return null;
            }
            return new EndProperty(source.EndType, source.DoubleValue);
        }
    }

    /// <summary>
    /// Helper Structure to know if nullable properties were set or not
    /// </summary>
    public struct RzNullableBool
    {
        private bool _Value;

        /// <summary>
        /// Setting through this property also clears IsNullPropertyValue, marking the value as set;
        /// writing _Value directly would not do that.
        /// </summary>
        public bool Value
        {
            get { return _Value; }
            set { _Value = value; IsNullPropertyValue = false;}
        }

        /// <summary>
        /// A public field that starts false in a default instance, so only code that sets it to
        /// true marks the value as unset.
        /// </summary>
        public bool IsNullPropertyValue;
        
        public RzNullableBool(bool value)
        {
            this._Value = value;
            this.IsNullPropertyValue = false;
        }

        // Define equality
        public bool Equals(RzNullableBool value)
        {
            // Equal only when both the set/unset flags and the values agree, so an unset false and
            // a set false are different.
            return (this.IsNullPropertyValue == value.IsNullPropertyValue && this.Value == value.Value);
        }

        public override bool Equals(object obj)
        {
            // Unboxes and defers to ==, so object equality and operator equality always give the
            // same answer.
            return (obj is RzNullableBool) && (this == (RzNullableBool)obj);
        }

        /// <summary>
        /// XOR of the two fields' hashes: instances that == treats as equal have equal fields, so
        /// they always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this._Value.GetHashCode() ^ IsNullPropertyValue.GetHashCode();
        }

        public static bool operator ==(RzNullableBool x, RzNullableBool y)
        {
            return (x.IsNullPropertyValue == y.IsNullPropertyValue && x.Value == y.Value);
        }

        public static bool operator !=(RzNullableBool x, RzNullableBool y)
        {
            return !(x == y);
        }
    }

    /// <summary>
    /// Some application settings to know where resources are and whether we are running in demo mode
    /// </summary>
    public static class RzChromaCoreManagerSettings
    {
        /// <summary>
        /// Must be set before PathDefines is first used, because PathDefines reads it only once, in
        /// its static constructor.
        /// </summary>
        public static bool IsDemoMode = false;

        /// <summary>
        /// Directory of the assembly executing this code, computed once at type initialization.
        /// Both the resources root and the demo data root are built from it.
        /// </summary>
        private static String _ApplicationFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public static String ApplicationFolderPath { get { return _ApplicationFolderPath; } }
    }

    public static class KeyInfoDefine
    {
        /// <summary>
        /// Exact, case-sensitive match on the key id. An id not in KEYINFO_MAP returns null, so
        /// callers must handle null; for example, "Scroll Lock" gives "ScrlLock".
        /// </summary>
        public static string GetKeyInfo(string kbddefid)
        {
            string keyInfo;
            if (KEYINFO_MAP.TryGetValue(kbddefid, out keyInfo))
            {
                return keyInfo;
            }
            return null;
        }

        /// <summary>
        /// Maps key ids to display captions. All entries map to themselves except the print screen
        /// and scroll lock ids, which are shortened.
        /// </summary>
        public static readonly Dictionary<string, string> KEYINFO_MAP = new Dictionary<string, string>
        {
            { "Escape", "Escape" },
            { "F1", "F1" },
            { "F2", "F2" },
            { "F3", "F3" },
            { "F4", "F4" },
            { "F5", "F5" },
            { "F6", "F6" },
            { "F7", "F7" },
            { "F8", "F8" },
            { "F9", "F9" },
            { "F10", "F10" },
            { "F11", "F11" },
            { "F12", "F12" },
            { "Print Screen (Note 1)", "PrtScn" },
            { "Scroll Lock", "ScrlLock" },
            { "Pause", "Pause" },
        };
    }
}
