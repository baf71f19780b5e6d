using System;
using System.Globalization;

namespace Ixtelin.DataTracking.Common.Utils
{
    public static class SafeConverter
    {
        /// <summary>
        /// Just to catch any trash values. For example the data history files can be modified, which is not good!
        /// This just easures against bad processing thingy.
        /// </summary>

        public static Double ToDouble(String input, Double defaultvalue)
        {
            Double number = defaultvalue;
            // Invariant culture with NumberStyles.Number, so "1,234.5" reads as 1234.5 on any
            // machine; null or unparsable input returns defaultvalue.
            if (Double.TryParse(input, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return defaultvalue;
        }

        public static DateTime ToDateTime(this String input, DateTime defaultval)
        {
            DateTime date = defaultval;
            if (DateTime.TryParse(input, out date))
            {
                return date;
            }
            return defaultval;
        }
    }
}
