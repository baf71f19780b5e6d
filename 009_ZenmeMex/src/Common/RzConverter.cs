using System;
using System.Text;

using Ixtelin.Localization;

using Ixtelin.DataTracking.Common;

namespace ZenmeMex
{
    /// <summary>
    /// Custom Converter
    /// </summary>
    public static class RzConverter
    {
        public static string ToString(HistoryTypes history)
        {
            switch (history)
            {
                case HistoryTypes.HISTORY_ALLTIME:
                    return LocalizationManager.ResourceManager.GetString("ALL_TIME");

                case HistoryTypes.HISTORY_LAST3MONTHS:
                    {
                        return LocalizationManager.ResourceManager.GetString("LAST_3_MONTHS");
                    }

                case HistoryTypes.HISTORY_LAST6MONTHS:
                    return LocalizationManager.ResourceManager.GetString("LAST_6_MONTHS");

                case HistoryTypes.HISTORY_LASTSESSION:
                    return LocalizationManager.ResourceManager.GetString("LAST_SESSION");

                case HistoryTypes.HISTORY_NULL:
                    return LocalizationManager.ResourceManager.GetString("NONE");

                case HistoryTypes.HISTORY_THISMONTH:
                    return LocalizationManager.ResourceManager.GetString("THIS_MONTH");

                case HistoryTypes.HISTORY_THISWEEK:
                    return LocalizationManager.ResourceManager.GetString("THIS_WEEK");

                case HistoryTypes.HISTORY_THISYEAR:
                    return LocalizationManager.ResourceManager.GetString("THIS_YEAR");

                case HistoryTypes.HISTORY_TODAY:
                    return LocalizationManager.ResourceManager.GetString("TODAY");

                case HistoryTypes.HISTORY_YESTERDAY:
                    return LocalizationManager.ResourceManager.GetString("YESTERDAY");
            }


            return "";
        }
    }

}
