using System;

namespace Ixtelin.DataTracking.Common.Utils
{
    public static class FileDefinitions
    {
        public static readonly String DATATRACKINGFOLDERNAME = "DataTracking";

        /// <summary>
        /// The same name is used in both the local Resources\Devices folder and the shared Synapse
        /// Devices folder.
        /// </summary>
        public static readonly String DEVICEINFOXML = "DeviceInfo.xml";

        public static readonly String SUPPLEMENTARYFOLDERNAME = "Supplementary";
        public static readonly String DEVICEINFOSUPPLEMENTARYXML = "DeviceInfo.Supplementary.xml";

        public static readonly String DEVICEFOLDERNAME = "Device";
        public static readonly String IMAGESFOLDERNAME = "Images";
        public static readonly String THUMBSFOLDERNAME = "Thumbs";

        public static readonly String STATSFOLDERNAME = "Stats";
        public static readonly String MOUSEMAPSFOLDERNAME = "Mousemaps";
        public static readonly String HEATMAPSFOLDERNAME = "Heatmaps";
        public static readonly String PROFILESFOLDERNAME = "Profiles";
        public static readonly String SKINSFOLDERNAME = "skins";

        public static readonly String XMLFOLDERNAME = "xml";

        public static readonly String RESOURCESFOLDERNAME = "Resources";

        public static readonly String TEMPFOLDERNAME = "Temp";

        public static readonly String LAYOUTSFOLDER = "Layouts";
        public static readonly String LAYOUTSXML = "Layouts.xml";
        public static readonly String LAYOUTXML_WITHOUT_S = "Layout.xml";

        public static readonly String KBDDEFDAT = "kbddef.dat";

        public static readonly String DKMXML = "DKM.xml";
        public static readonly String APPSETTINGSXML = "AppSettings.xml";
        public static readonly String KEYPADXML = "Keypad.xml";
        public static readonly String GAMEINFOXML = "gameinfo.xml";
        public static readonly String MASTERGAMELISTXML = "MasterGameList.xml";
        public static readonly String DEVICEDISTANCEXML = "DevDistance.xml";


        public static readonly String ORIGEXTENSION = "_Orig";
        public static readonly String PROPERTIESXMLSUFFIX = "_prop.xml";
        public static readonly String LAYOUTXMLSUFFIX = "_layout.xml";
        public static readonly String SELECTORPNGSUFFIX = "_selector.png";

        public static readonly String IXTELIN_FOLDERNAME = "Ixtelin";
        public static readonly String SYNAPSE_FOLDERNAME = "Synapse";
        public static readonly String DEVICES_WITH_AN_S_FOLDERNAME = "Devices";
        public static readonly String DEVICEDESCRIPTOR = "devicedescriptor";
        public static readonly String DEVICEDESCRIPTORXML = "devicedescriptor.xml";

        /// <summary>
        /// Holds a Windows backslash separator between folder and file.
        /// </summary>
        public static readonly String LAYOUTXMLRELATIVEPATH = "xml\\layout.xml";
        public static readonly String APPUSERSETTINGSXMLRELATIVEPATH = "ZenmeMexUserSettings.xml";

        // new project structure for gaming tab
        public static readonly String DATAFOLDERNAME = "Data";
        public static readonly String GAMEFOLDERNAME = "Game";
        public static readonly String CACHEFOLDERNAME = "Cache";
        public static readonly String ARTFOLDERNAME = "Art";
        public static readonly String AVATARFOLDERNAME = "Avatar";
        public static readonly String BACKGROUNDFOLDERNAME = "Background";


        // new project structure for gaming tab
        public static readonly String LOCALFOLDERNAME = "Local";
        public static readonly String OFFLINEFOLDERNAME = "Offline";
        public static readonly String SCREENCACHEFOLDERNAME = "ScreenCache";
        public static readonly String SETTINGSFOLDERNAME = "Settings";
        public static readonly String ICONSFOLDERNAME = "Icons";
        public static readonly String ALLGAMESFILENAME = "All Games";


        public static readonly String TODAYSUFFIX = "_today";
        public static readonly String YESTERDAYSUFFIX = "_today";
        public static readonly String THISWEEKSUFFIX = "_week";
        public static readonly String LASTSESSIONSUFFIX = "_lastsession";
        /// <summary>
        /// These empty suffixes add nothing, so names built with any of them come out identical.
        /// </summary>
        public static readonly String THISMONTHSUFFIX = "";
        public static readonly String LAST3MONTHSSUFFIX = "";
        public static readonly String LAST6MONTHSSUFFIX = "";
        public static readonly String THISYEARSUFFIX = "";
        public static readonly String ALLTIMESUFFIX = "_allTime";
        public static readonly String NONESUFFIX = "";
        public static readonly String STATISTICSSUFFIX = "_Statistics";
        public static readonly String HEATMAPSUFFIX = "_MouseClicks";
        public static readonly String MOUSEMOVEMENTSUFFIX = "_MouseMovement";
        public static readonly String KEYSTROKESSUFFIX = "_Keystrokes";
        /// <summary>
        /// These carry their leading dot and are appended directly to a file name.
        /// </summary>
        public static readonly String DATABINARYSUFFIX = ".dat";
        public static readonly String IMAGESUFFIX = ".png";


        public static readonly String ALLDEVICES = "alldevices";
        public static readonly String OTHERDEVICES = "otherdevices";

        /// <summary>
        /// All three formats join four parts with backslashes: "a", "b", "c", "d" gives a\b\c\d.
        /// </summary>
        public static readonly String MAPDATAPATHFORMAT_ALL = "{0}\\{1}\\{2}\\{3}";
        public static readonly String MAPDATAPATHFORMAT_OTHER = "{0}\\{1}\\{2}\\{3}";
        public static readonly String MAPDATAPATHFORMAT_DEVICES = "{0}\\{1}\\{2}\\{3}";
    }
}
