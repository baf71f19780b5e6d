/*
 * Declares shared keyboard types with no behavior: an enum of layout identifiers and a struct
 * holding an integer X, Y position.
 */
namespace Ixtelin.ChromaCoreManager.Common {
    using Microsoft.Win32;
    using Ixtelin.DataTracking.Logs;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public static class KeyboardDefines
    {
        /// <summary>
        /// Backed by uint with a distinct value per member; KB_LAYOUT_NULL is 0, so
        /// default(KBLAYOUTID) and unset fields of this type give it.
        /// </summary>
        public enum KBLAYOUTID : uint
        {
            KB_LAYOUT_FRENCH = 1036,
            KB_LAYOUT_GERMAN = 1031,
            KB_LAYOUT_GREEK = 1032,
            KB_LAYOUT_ITALIAN = 1040,
            KB_LAYOUT_JAPANESE = 1041,
            KB_LAYOUT_KOREAN = 1042,
            KB_LAYOUT_NORDIC = 2068,
            KB_LAYOUT_NULL = 0,
            KB_LAYOUT_PORTUGUESEBRAZIL = 1046,
            KB_LAYOUT_RUSSIAN = 1049,
            KB_LAYOUT_SPANISH = 1034,
            KB_LAYOUT_SPANISH_EUROPEAN = 3082,
            KB_LAYOUT_SWISS = 2055,
            KB_LAYOUT_THAILAND = 1054,
            KB_LAYOUT_TRADITIONALCHINESE = 0x7c04,
            KB_LAYOUT_TURKISH = 1055,
            KB_LAYOUT_UNITEDKINGDOM = 2057,
            KB_LAYOUT_US = 1033
        }

        /// <summary>
        /// A value type: assignment copies X and Y, and default gives (0, 0).
        /// </summary>
        public struct LEDMATRIX
        {
            public int X;
            public int Y;
        }
    }
}
