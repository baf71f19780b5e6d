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
    /// Sends request to get game scanner core version.
    /// </summary>
    internal class RZGSC_UtilGetVersionHandler : GS_HandlerBase<String>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_UtilGetVersionHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_UtilGetVersionHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_UTIL_GETVERSION)
        {
        }

        /// <summary>
        /// Executes RZGSC_UtilGetVersionHandler.
        /// </summary>
        /// <returns>Version.</returns>
        public string Execute()
        {
            // Same 7-byte empty request as the service version query; only the command id differs.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // A zero length still occupies its 4 bytes, keeping the layout of requests
                    // that have a payload.
                    UInt32 packetLen = 0;
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                             // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_UTIL_GETVERSION);                   // Write Commnad Id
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
        /// <returns>Core version.</returns>
        protected override string Deserialize(byte[] data)
        {
            RzGSPacketType pkType = (RzGSPacketType)data[PKT_TYPE_LOC];
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            int dataLen = BitConverter.ToInt32(data, PKT_LENGTH_LOC);
            // The reply text is UTF-16LE with the length field as its byte count. Data shorter
            // than that count makes GetString throw.
            return Encoding.Unicode.GetString(data, PKT_DATA_LOC, dataLen);
        }
    }
}
