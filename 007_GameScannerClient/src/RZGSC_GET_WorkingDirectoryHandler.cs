/*
 * Asks for the working directory stored for a game and returns it as text. Execute puts a type
 * byte, a 16-bit command id and a 32-bit payload length in front of the serialized GameInfo.
 * Deserialize takes that many bytes from PKT_DATA_LOC and decodes them as UTF-16.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.GameScannerClient
{
    public class RZGSC_GET_WorkingDirectoryHandler : GS_HandlerBase<string>
    {
        public RZGSC_GET_WorkingDirectoryHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzSysService, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_WORKINGDIRECTORY)
        { 
        }

        public string Execute(GameInfo gameInfo)
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    // The GameInfo is serialized first because its byte count must be known before
                    // the length field, which comes ahead of it in the packet, can be written.
                    byte[] data0 = Ixtelin.GameScannerCommon.Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    uint nDataLengthInBytes = (uint)data0.Length;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.GS_GET_WORKINGDIRECTORY);
                    writer.Write(nDataLengthInBytes);
                    writer.Write(data0);                    
                }

                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        protected override string Deserialize(byte[] data)
        {
            byte serviceType = data[PKT_TYPE_LOC];
            UInt16 packetCmdId = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            uint nbytes = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);
            
            // A zero payload length yields an empty string, not null.
            string resultPacket = "";
            if (nbytes > 0)
            {
                byte[] result = new byte[nbytes];
                System.Array.Copy(data, PKT_DATA_LOC, result, 0, nbytes);
                // Decoding works on the copied payload only; a 14-byte payload gives a
                // seven-character path.
                resultPacket = System.Text.Encoding.Unicode.GetString(result);
            }

            return resultPacket;
        }
    }
}
