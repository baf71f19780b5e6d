using System;
using System.Linq;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;
using System.IO;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Sends request to clear game settings.
    /// </summary>
    public class RZGSC_SETTINGS_ClearGameSettingsHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_SETTINGS_ClearGameSettingsHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_SETTINGS_ClearGameSettingsHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_SETTINGS_CLEARGAMESETTINGS)
        {
        }

        /// <summary>
        /// Executes RZGSC_SETTINGS_ClearGameSettingsHandler.
        /// </summary>
        /// <returns>Error code.</returns>
        public GameScannerErrorCode Execute()
        {
            // The request is only the 7-byte header: packet type byte, 2-byte command id and a
            // payload length of zero, since this command takes no arguments.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // The zero length is still written as 4 bytes so this header has the same
                    // fixed size as requests that carry data.
                    UInt32 pktLen = 0;
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_SETTINGS_CLEARGAMESETTINGS);   // Write Commnad Id
                    bw.Write(pktLen);                                      // Write length
                }
                // ToArray is read after the writer is disposed, so buffered bytes are flushed, and
                // it still works on the closed stream.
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
            // The result is the 4-byte signed value at the data offset, cast to the error code.
            int errCode = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)errCode;
        }
    }
}
