/*
 * Maps each HistoryTypes value to its localized display text by looking up a fixed resource key
 * through LocalizationManager's resource manager. The single static method keeps no state and
 * returns whatever the lookup yields for each listed case.
 */
using System;
using System.Text;

using Ixtelin.Wpf.Localization;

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
                case HistoryTypes.AllTime:
                    return LocalizationManager.ResourceManager.GetString("ALL_TIME");

                case HistoryTypes.Last3Months:
                    {
                        return LocalizationManager.ResourceManager.GetString("LAST_3_MONTHS");
                    }

                case HistoryTypes.Last6Months:
                    return LocalizationManager.ResourceManager.GetString("LAST_6_MONTHS");

                case HistoryTypes.LastSession:
                    return LocalizationManager.ResourceManager.GetString("LAST_SESSION");

                case HistoryTypes.None:
                    return LocalizationManager.ResourceManager.GetString("NONE");

                case HistoryTypes.ThisMonth:
                    return LocalizationManager.ResourceManager.GetString("THIS_MONTH");

                case HistoryTypes.ThisWeek:
                    return LocalizationManager.ResourceManager.GetString("THIS_WEEK");

                case HistoryTypes.ThisYear:
                    return LocalizationManager.ResourceManager.GetString("THIS_YEAR");

                case HistoryTypes.Today:
                    return LocalizationManager.ResourceManager.GetString("TODAY");

                case HistoryTypes.Yesterday:
                    return LocalizationManager.ResourceManager.GetString("YESTERDAY");
            }


            // Reached for any HistoryTypes value without a case above, such as a number cast to
            // the enum, so callers get an empty label instead of an exception.
            return "";
        }
    }

}
