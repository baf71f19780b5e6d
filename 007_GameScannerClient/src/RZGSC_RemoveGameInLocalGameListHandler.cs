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
    /// Sends request to remove game in local game list.
    /// </summary>
    public class RZGSC_RemoveGameInLocalGameListHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_RemoveGameInLocalGameListHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_RemoveGameInLocalGameListHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST,
            RzGSPacketCmdID.GS_REMOVE_GAME_IN_LGL)
        {
        }

        /// <summary>
        /// Executes RZGSC_RemoveGameInLocalGameListHandler.
        /// </summary>
        /// <param name="signature">signature of the game to remove.</param>
        /// <returns>Error code.</returns>
        public GameScannerErrorCode Execute(GameSignature signature)
        {
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // The signature is encoded with Common.SerializeObject2Bytes, so the service
                    // must decode it with the same scheme.
                    byte[] signatureBytes = Common.SerializeObject2Bytes(typeof(GameSignature), signature);
                    UInt32 signatureLen = (UInt32)signatureBytes.Length;    
                    
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)
                        RzGSPacketCmdID.GS_REMOVE_GAME_IN_LGL);        // Write Commnad Id
                   
                    // The length prefix lets the receiver find where the signature bytes end.
                    bw.Write(signatureLen);                                // Write signature length                    
                    bw.Write(signatureBytes);                              // Write signature
                }
                // ToArray is taken after the writer is disposed, so every write has reached the
                // stream. MemoryStream.ToArray still works on a closed stream.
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
            // The reply payload begins with a 32-bit code that is cast directly to
            // GameScannerErrorCode.
            int errCode = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)errCode;
        }
    }
}
