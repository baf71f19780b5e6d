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
    /// Sends a request to set User Last interacte time
    /// </summary>
    public class RZGSC_SET_UserLastInteractTimeHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_SET_UserLastInteractTimeHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_SET_UserLastInteractTimeHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_SET_USERLASTINTERACT_TIME)
        {
        }

        /// <summary>
        /// Executes RZGSC_SET_UserLastInteractTimeHandler.
        /// </summary>
        /// <param name="gameInfo">Game info</param>
        /// <param name="dateTime">DateTime</param>
        /// <returns>Error code.</returns>
        public GameScannerErrorCode Execute(GameInfo gameInfo, DateTime dateTime)
        {
            // After the type byte and 2-byte command id come two length-prefixed blocks in fixed
            // order: GameInfo first, then DateTime.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    byte[] gameInfoBytes = Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    UInt32 gameInfoLen = (UInt32)gameInfoBytes.Length;    

                    // DateTime goes through the same serializer as GameInfo. Its length is taken
                    // from the resulting array, not assumed to be a fixed size.
                    byte[] dateTimeBytes = Common.SerializeObject2Bytes(typeof(DateTime), dateTime);
                    UInt32 dateTimeLen = (UInt32)dateTimeBytes.Length;

                    // With a 150-byte GameInfo and a 40-byte DateTime, the request is 7 + 150 + 4
                    // + 40 = 201 bytes.
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_SET_USERLASTINTERACT_TIME);  // Write Commnad Id
                   
                    bw.Write(gameInfoLen);                             // Write length                    
                    bw.Write(gameInfoBytes);                           // Write GameInfo

                    bw.Write(dateTimeLen);                             // Write length                    
                    bw.Write(dateTimeBytes);                           // Write DateTime
                }
                // ToArray is read after the writer is disposed so every block is flushed. It still
                // works on the closed stream.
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
            // The result is the 4-byte signed value at the data offset. A reply too short for it
            // makes BitConverter throw.
            int errCode = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)errCode;
        }
    }
}
