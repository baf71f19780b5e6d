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
    /// Sends request to get game overlay support option.
    /// </summary>
    public class RZGSC_UtilGetOverlaySupportOptionHandler : GS_HandlerBase<GameAttributeOption>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_UtilGetOverlaySupportOptionHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_UtilGetOverlaySupportOptionHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_UTIL_GETOVERLAYSUPPORTOPTION)
        {
        }

        /// <summary>
        /// Executes RZGSC_UtilGetOverlaySupportOptionHandler.
        /// </summary>
        /// <param name="guid">Product's guid.</param>
        /// <param name="gameID">Game id.</param>
        /// <returns>GameAttributeOption.</returns>
        public GameAttributeOption Execute(Guid guid, string gameID)
        {
            // Two length-prefixed fields follow the type and command id: the serialized guid, then
            // the game id. Their order fixes the offset of each field in the request.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    byte[] guidBytes = Common.SerializeObject2Bytes(typeof(Guid), guid);
                    UInt32 guidLen = (UInt32)guidBytes.Length;    

                    // A null gameID throws here. An empty one gives a zero length field with no
                    // bytes after it.
                    byte[] gameIDBytes = Encoding.Unicode.GetBytes(gameID);
                    UInt32 gameIDLen = (UInt32)gameIDBytes.Length;    
                    
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                           // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_UTIL_GETOVERLAYSUPPORTOPTION);   // Write Commnad Id

                    bw.Write(guidLen);                                     // Write length                    
                    bw.Write(guidBytes);                                   // Write Guid
                    
                    bw.Write(gameIDLen);                                     // Write length                    
                    bw.Write(gameIDBytes);                                   // Write Game Id
                }
                sendBytes = ms.ToArray();
            }
            return this.Send(sendBytes);
        }

        /// <summary>
        /// Deserialize packet from input received data.
        /// </summary>
        /// <param name="data">Input received data.</param>
        /// <returns>GameAttributeOption.</returns>
        protected override GameAttributeOption Deserialize(byte[] data)
        {
            RzGSPacketType pkType = (RzGSPacketType)data[PKT_TYPE_LOC];
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            UInt32 dataLen = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);
            // The reply carries one 4-byte int at PKT_DATA_LOC. The enum cast does not validate,
            // so a value GameAttributeOption does not define comes back unchanged as an undefined
            // member.
            int option = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameAttributeOption)option;
        }

    }
}
