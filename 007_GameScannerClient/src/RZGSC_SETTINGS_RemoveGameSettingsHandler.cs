using System;
using System.Linq;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;
using System.IO;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Sends a request to remove game settings
    /// </summary>
    public class RZGSC_SETTINGS_RemoveGameSettingsHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_SETTINGS_RemoveGameSettingsHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_SETTINGS_RemoveGameSettingsHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_SETTINGS_REMOVEGAMESETTINGS)
        {
        }

        /// <summary>
        /// Executes RZGSC_SETTINGS_RemoveGameSettingsHandler.
        /// </summary>
        /// <param name="gameInfo">Game info</param>
        /// <returns>Error code.</returns>
        public GameScannerErrorCode Execute(GameInfo gameInfo)
        {
            // Request layout: type byte, 2-byte command id, 4-byte GameInfo length, then the
            // serialized GameInfo.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // GameInfo is serialized before the header is written because its byte count
                    // is needed for the length prefix. A 200-byte GameInfo gives 207 bytes in all.
                    byte[] gameInfoBytes = Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    UInt32 gameInfoLen = (UInt32)gameInfoBytes.Length;    
                    
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_SETTINGS_REMOVEGAMESETTINGS);  // Write Command Id
                   
                    bw.Write(gameInfoLen);                             // Write length                    
                    bw.Write(gameInfoBytes);                           // Write GameInfo
                }
                // ToArray is read after the writer is disposed so its buffer is flushed. ToArray
                // still works on the closed MemoryStream.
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
            // Only the 4-byte signed value at the data offset decides the result. A shorter reply
            // makes BitConverter throw.
            int errCode = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)errCode;
        }
    }
}
