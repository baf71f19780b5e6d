/*
 * Read-only XML element and attribute names: history period names, per-application stat names,
 * point and mouse-distance names, DKM type values, time fields and version info. Parser uses some
 * of the period names to find and label history sections.
 */
using System;

namespace Ixtelin.DataTracking.Common.Utils
{
    public static class XmlDefinitions
    {
        /// <summary>
        /// Of these period names, Parser.HistoryToXmlString returns only LastSession, Today,
        /// ThisWeek and AllTime, so the month and year names cannot be reached through it.
        /// </summary>
        public static readonly String TODAY = "Today";
        public static readonly String YESTERDAY = "Yesterday";
        public static readonly String THISWEEK = "ThisWeek";
        public static readonly String MONTHS = "Months";
        public static readonly String MONTH1 = "Month1";
        public static readonly String MONTH2 = "Month2";
        public static readonly String MONTH3 = "Month3";
        public static readonly String MONTH4 = "Month4";
        public static readonly String MONTH5 = "Month5";
        public static readonly String MONTH6 = "Month6";
        public static readonly String THISYEAR = "ThisYear";
        public static readonly String ALLTIME = "AllTime";
        public static readonly String LASTSESSION = "LastSession";
        
        public static readonly String TRACKINGENABLED = "TrackingEnabled";

        public static readonly String GUID = "GUID";
        public static readonly String APPLICATION = "Application";
        public static readonly String APPLICATIONNAME = "ApplicationName";
        public static readonly String BUTTONLIST = "ButtonList";
        public static readonly String BUTTON = "Button";
        public static readonly String KEYLIST = "KeyList";
        public static readonly String KEY = "Key";
        public static readonly String DKMLIST = "DKMList";
        public static readonly String MOUSEDISTANCE = "MouseDistance";
        public static readonly String KEYSDISTANCE = "KeysDistance";
        public static readonly String PROFILES = "Profiles";
        public static readonly String MACROS = "Macros";
        public static readonly String KEYMAPS = "Keymaps";
        /// <summary>
        /// This name is lowercase, unlike most here. XML names are case-sensitive, so it matches
        /// only a lowercase id.
        /// </summary>
        public static readonly String ID = "id";

        public static readonly String POINTS = "Points";
        public static readonly String POINT = "Point";
        public static readonly String DKM = "DKM";
        public static readonly String TOTALDISTANCEX = "TotalDistanceX";
        public static readonly String TOTALDISTANCEY = "TotalDistanceY";
        public static readonly String WHEELROTATION = "WheelRotation";

        /// <summary>
        /// DKMTYPE_DKM holds the same text as DKM. DKMTYPE_KEY is lowercase key, which differs from
        /// KEY only in case.
        /// </summary>
        public static readonly String DKMTYPE = "type";
        public static readonly String DKMTYPE_KEY = "key";
        public static readonly String DKMTYPE_DKM = "DKM";
        
        /// <summary>
        /// The constant is named TIMESTAMP but its text is LastUpdate, so a text search for one
        /// will not find the other.
        /// </summary>
        public static readonly String TIMESTAMP = "LastUpdate";
        public static readonly String LASTPLAYED = "LastPlayed";
        public static readonly String TOTALHOURS = "TotalHours";
        public static readonly String TOTALGAMES = "TotalGames";



        /// <summary>
        /// Lowercase like ID, so the case must match the XML exactly.
        /// </summary>
        public static readonly String VERSIONINFO = "versioninfo";
        public static readonly String VERSION = "version";
    }
}
