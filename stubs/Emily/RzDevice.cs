// Stands in for Ixtelin.Emily.Common.RzDevice of the Emily device SDK (not in this repo): a plain device record.
namespace Ixtelin.Emily.Common
{
    /// <summary>
    /// A connected device as the Emily SDK reports it
    /// </summary>
    public class RzDevice
    {
        /// <summary>
        /// Product Id
        /// </summary>
        public uint PID { get; set; }
        /// <summary>
        /// Vendor Id
        /// </summary>
        public uint VID { get; set; }
        /// <summary>
        /// Edition Product Id
        /// </summary>
        public uint EditionPID { get; set; }
    }
}
