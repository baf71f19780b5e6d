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
    /// Sends a request to set total played time
    /// </summary>
    public class RZGSC_SET_UserTotalPlayedTimeHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_SET_UserTotalPlayedTimeHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_SET_UserTotalPlayedTimeHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_SET_USERTOTALPLAYEDTIME)
        {
        }

        /// <summary>
        /// Executes RZGSC_SET_UserTotalPlayedTimeHandler.
        /// </summary>
        /// <param name="gameInfo">Game info</param>
        /// <param name="minutes">minutes</param>
        /// <returns>Error code.</returns>
        public GameScannerErrorCode Execute(GameInfo gameInfo, int minutes)
        {
            // Request layout: type byte, 2-byte command id, then the GameInfo block and a 4-byte
            // minutes block, each with a 4-byte length. With a 150-byte GameInfo that is 7 + 150 +
            // 4 + 4 = 165 bytes.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    byte[] gameInfoBytes = Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    UInt32 gameInfoLen = (UInt32)gameInfoBytes.Length;

                    // BitConverter.GetBytes uses host byte order, while BinaryWriter always writes
                    // little-endian. On a little-endian host, 90 becomes 5A 00 00 00.
                    byte[] minutesBytes = BitConverter.GetBytes(minutes);
                    // The length is fixed at 4 because GetBytes(int) always returns 4 bytes.
                    // Negative values are sent unchanged as two's complement.
                    UInt32 minutesLen = sizeof(int);

                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_SET_USERTOTALPLAYEDTIME);  // Write Commnad Id

                    bw.Write(gameInfoLen);                             // Write length                    
                    bw.Write(gameInfoBytes);                           // Write GameInfo

                    bw.Write(minutesLen);                             // Write length                    
                    bw.Write(minutesBytes);                           // Write minutes
                }
                // ToArray is read after the writer is disposed so both blocks are flushed. It
                // still works on the closed stream.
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
