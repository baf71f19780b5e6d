namespace Ixtelin.DataTracking.Common
{
    class DeviceDllEnums
    {
        public DeviceDllEnums()
        {
        }
    }
}
