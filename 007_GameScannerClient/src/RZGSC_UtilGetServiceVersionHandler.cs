using System;
using System.Linq;
using System.Text;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;
using System.IO;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Sends request to get game scanner service version.
    /// </summary>
    internal class RZGSC_UtilGetServiceVersionHandler : GS_HandlerBase<String>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_UtilGetServiceVersionHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_UtilGetServiceVersionHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_UTIL_GETSERVICEVERSION)
        {
        }

        /// <summary>
        /// Executes RZGSC_UtilGetServiceVersionHandler.
        /// </summary>
        /// <returns>Service version.</returns>
        public string Execute()
        {
            // A request with no payload: type byte, command id and a zero length, 7 bytes in all.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // The length is written even though nothing follows it, so it sits at the same
                    // offset as in requests that carry data.
                    UInt32 packetLen = 0;
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                             // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_UTIL_GETSERVICEVERSION);            // Write Command Id
                    bw.Write(packetLen);                                                // Write length
                }
                sendBytes = ms.ToArray();
            }
            return this.Send(sendBytes);
        }

        /// <summary>
        /// Deserialize packet from input received data.
        /// </summary>
        /// <param name="data">Input received data.</param>
        /// <returns>Service version.</returns>
        protected override string Deserialize(byte[] data)
        {
            RzGSPacketType pkType = (RzGSPacketType)data[PKT_TYPE_LOC];
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            int dataLen = BitConverter.ToInt32(data, PKT_LENGTH_LOC);
            // The version is UTF-16LE text whose byte count is the length field. A zero length
            // yields an empty string.
            return Encoding.Unicode.GetString(data, PKT_DATA_LOC, dataLen);
        }
    }
}
