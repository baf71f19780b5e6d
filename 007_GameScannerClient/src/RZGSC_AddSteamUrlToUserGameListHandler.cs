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
    /// Sends add steam url file to user game list request to target socket.
    /// </summary>
    public class RZGSC_AddSteamUrlToUserGameListHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_AddSteamUrlToUserGameListHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_AddSteamUrlToUserGameListHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST,
            RzGSPacketCmdID.GS_ADD_STEAM_URL_TO_UGL)
        {
        }

        /// <summary>
        /// Executes RZGSC_AddSteamUrlToUserGameListHandler.
        /// </summary>
        /// <param name="urlFilePath">path of the url file of the game to add.</param>
        /// <returns>Error code.</returns>
        public GameScannerErrorCode Execute(string urlFilePath)
        {
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // The path goes through SerializeObject2Bytes rather than Encoding.Unicode, as
                    // the exe path handler uses. The service must decode it with the matching
                    // method.
                    byte[] urlFilePathBytes = Common.SerializeObject2Bytes(typeof(String), urlFilePath);
                    // This is the byte count of the serialized form, not the character count of
                    // the path.
                    UInt32 urlFilePathLen = (UInt32)urlFilePathBytes.Length;

                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.
                        GS_ADD_STEAM_URL_TO_UGL);                        // Write Commnad Id

                    // The length must precede the payload. Write(byte[]) writes the bytes raw,
                    // with no prefix of its own.
                    bw.Write(urlFilePathLen);                              // Write url file path length                    
                    bw.Write(urlFilePathBytes);                            // Write url file path

                }
                // Taken after the writer is disposed so no written bytes remain buffered.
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
            // The Int32 after the header is returned as the result. A reply shorter than
            // PKT_DATA_LOC + 4 bytes makes BitConverter throw.
            int errCode = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)errCode;
        }
    }
}
