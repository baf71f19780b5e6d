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
    /// Sends add detected game request to target socket.
    /// </summary>
    public class RZGSC_AddDetectedGameHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_AddDetectedGameHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_AddDetectedGameHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_ADD_DETECTED_GAME)
        {
        }

        /// <summary>
        /// Executes RZGSC_AddDetectedGameHandler.
        /// </summary>
        /// <param name="exePath">File path of the file to add.</param>
        /// <returns>Error code.</returns>
        public GameScannerErrorCode Execute(string exePath)
        {
            // The request is built as 1-byte type, 2-byte command id, 4-byte payload length, then
            // the payload. BinaryWriter writes these fields little-endian.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // Encoding.Unicode gives UTF-16LE with no byte-order mark, so the length is in
                    // bytes: "C:\g.exe" (8 chars) gives 16. A null path throws here, before
                    // anything is sent.
                    byte[] exePathBytes = Encoding.Unicode.GetBytes(exePath);
                    UInt32 exePathLen = (UInt32)exePathBytes.Length;
                   
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_ADD_DETECTED_GAME);     // Write Commnad Id

                    bw.Write(exePathLen);                                  // Write length                    
                    // Write(byte[]) adds no length prefix, so exePathLen is the only framing the
                    // service gets.
                    bw.Write(exePathBytes);                                // Write exe file Path
                }
                // ToArray runs after the writer is disposed, so its buffered bytes are flushed.
                // MemoryStream still allows ToArray once closed.
                sendBytes = ms.ToArray();
            }
            return this.Send(sendBytes);
        }

        /// <summary>
        /// Deserialize packet from input received data.
        /// </summary>
        /// <param name="data">Input received data.</param>
        /// <returns>Error code.</returns>
        protected override GameScannerErrorCode Deserialize(byte[] data)
        {
            RzGSPacketType pkType = (RzGSPacketType)data[PKT_TYPE_LOC];
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            UInt32 dataLen = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);
            // The reply's first Int32 in the data area is the result. BitConverter throws if the
            // reply is too short to hold it.
            int errCode = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)errCode;
        }
    }
}
