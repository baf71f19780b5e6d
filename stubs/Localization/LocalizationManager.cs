// Stands in for the maker's Ixtelin.Wpf.Localization.LocalizationManager (002; 009 knew it as Ixtelin.Localization): looks strings up in the program's own Properties/Resources table.
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Ixtelin.Wpf.Localization
{
    /// <summary>
    /// Looks up the running program's strings ("&lt;program&gt;.Properties.Resources") in the chosen UI culture.
    /// </summary>
    public static class LocalizationManager
    {
        private static ResourceManager _ResourceManager;
        private static CultureInfo _UICulture = CultureInfo.CurrentUICulture;

        /// <summary>
        /// Culture the strings are looked up in.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return _UICulture; }
            set { _UICulture = value; }
        }

        /// <summary>
        /// The program's own string table (Properties/Resources of the program that started).
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (_ResourceManager == null)
                {
                    Assembly program = Assembly.GetEntryAssembly();
                    _ResourceManager = new ResourceManager(program.GetName().Name + ".Properties.Resources", program);
                }
                return _ResourceManager;
            }
        }

        /// <summary>
        /// The string under <paramref name="key"/> in the UI culture, or the key itself when the table has none.
        /// </summary>
        public static string GetString(string key)
        {
            return GetString(key, key, null);
        }

        /// <summary>
        /// The string under <paramref name="key"/>, or <paramref name="defaultValue"/> when the table has none;
        /// "TOUPPER" as <paramref name="format"/> gives it in upper case.
        /// </summary>
        public static string GetString(string key, string defaultValue, string format)
        {
            string value = ResourceManager.GetString(key, _UICulture) ?? defaultValue;
            if (format == "TOUPPER")
            {
                value = value.ToUpper(_UICulture);
            }
            return value;
        }
    }
}
