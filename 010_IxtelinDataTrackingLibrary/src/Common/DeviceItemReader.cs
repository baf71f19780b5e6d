/*
 * An empty class: its constructor and finalizer do nothing, and it holds no state.
 */
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.Common
{
    public class DeviceItemReader
    {
        public DeviceItemReader()
        {
        }

        ~DeviceItemReader()
        {

        }
    }
}
