using System;
using System.Linq;
using System.Text;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;
using System.IO;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Sends a request to update Game parameters in both local and user game list.
    /// </summary>
    public class RZGSC_UPDATE_GameParametersHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_UPDATE_GameParametersHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_UPDATE_GameParametersHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_UPDATE_GAMEPARAMETERS)
        {
        }

        /// <summary>
        /// Executes RZGSC_UPDATE_GameParametersHandler.
        /// </summary>
        /// <param name="gameInfo">gameInfo.</param>
        /// <param name="alias">alias.</param>
        /// <param name="launchParams">launchParams.</param> 
        /// <param name="overlayState">On/Off.</param>         
        /// <returns>Error code.</returns>
        public GameScannerErrorCode Execute(GameInfo gameInfo, string alias, string launchParams, bool overlayState)
        {
            // Request layout: type byte, 2-byte command id, then four blocks in fixed order, each
            // preceded by a 4-byte length: GameInfo, alias, launch parameters, overlay state.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    byte[] gameInfoBytes = Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    UInt32 gameInfoLen = (UInt32)gameInfoBytes.Length;    

                    // The alias and the launch parameters are UTF-16 little-endian with no
                    // byte-order mark, two bytes per char, so "Doom" gives 8. A null value for
                    // either throws in GetBytes before anything is sent. An empty value sends
                    // length 0.
                    byte[] aliasBytes = Encoding.Unicode.GetBytes(alias);
                    UInt32 aliasLen = (UInt32)aliasBytes.Length;    
                    
                    byte[] launchParamsBytes = Encoding.Unicode.GetBytes(launchParams);
                    UInt32 launchParamsLen = (UInt32)launchParamsBytes.Length;    

                    // GetBytes(bool) returns a single byte, 1 for true and 0 for false, so the
                    // overlay length prefix is always 1.
                    byte[] overlayStatebytes = BitConverter.GetBytes(overlayState);
                    UInt32 overlayStateLen = (UInt32)overlayStatebytes.Length;

                    // With a 100-byte GameInfo, alias "Doom" and empty launch parameters, the
                    // request is 7 + 100 + 4 + 8 + 4 + 0 + 4 + 1 = 128 bytes.
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_UPDATE_GAMEPARAMETERS);  // Write Commnad Id
                   
                    bw.Write(gameInfoLen);                                 // Write length                    
                    bw.Write(gameInfoBytes);                               // Write GameInfo

                    bw.Write(aliasLen);                                    // Write length                    
                    bw.Write(aliasBytes);                                  // Write alias

                    bw.Write(launchParamsLen);                             // Write length                    
                    bw.Write(launchParamsBytes);                           // Write launchParams

                    bw.Write(overlayStateLen);                             // Write length                    
                    bw.Write(overlayStatebytes);                           // Write Overlay state
                }
                // ToArray is read after the writer is disposed so all four blocks are flushed. It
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
            // Only the 4-byte signed value at the data offset decides the result. A reply too
            // short for it makes BitConverter throw.
            int errCode = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)errCode;
        }
    }
}
