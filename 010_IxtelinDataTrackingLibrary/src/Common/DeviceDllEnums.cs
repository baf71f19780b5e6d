namespace Ixtelin.DataTracking.Common
{
    class DeviceDllEnums
    {
        public DeviceDllEnums()
        {
        }
    }
}

namespace Ixtelin.DataTracking.Common
{
    /// <summary>
    /// History periods of the stats files (period tags of the stats XML)
    /// </summary>
    public enum HistoryTypes
    {
        /// <summary>
        /// Values follow declaration order, from 1 (LastSession) to 14 (Month6); inserting a member
        /// shifts every later value.
        /// </summary>
        None = 0,
        LastSession,
        Today,
        Yesterday,
        ThisWeek,
        ThisMonth,
        Last3Months,
        Last6Months,
        ThisYear,
        AllTime,
        /// <summary>
        /// Month2 to Month6 each come from their own period tag. Last3Months and Last6Months are
        /// sums of ThisMonth with these.
        /// </summary>
        Month2,
        Month3,
        Month4,
        Month5,
        Month6
    }

    /// <summary>
    /// Measurement system, as the registry "Units" value stores it (1 metric, 2 imperial)
    /// </summary>
    public enum MeasurementSystemType
    {
        Unknown = 0,
        Metric = 1,
        Imperial = 2
    }

    /// <summary>
    /// Units of the app preference file
    /// </summary>
    public enum MetricsType
    {
        Unknown = 0,
        Metric = 1,
        Imperial = 2
    }
}

namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Device type; names are stored (devicedescriptor.xml, profile DeviceType) and matched without case
    /// </summary>
    public enum RzDeviceType
    {
        None = 0,
        Keyboard = 1,
        CustomKeyboard = 2,
        Mouse = 3,
        Keypad = 4,
        eDTAll = 5
    }
}
