/*
 * Builds a payload-free GS_CLEAR_UGL request and returns whatever the inherited Send yields for it
 * as a GameScannerErrorCode. The Deserialize override turns a reply buffer into that code by
 * reading an Int32 at PKT_DATA_LOC.
 */
using System.IO;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    internal class RZGSC_ClearUserGameListHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        public RZGSC_ClearUserGameListHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RZ_GAMESCANNER, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_CLEAR_UGL)
        {

        }

        public GameScannerErrorCode Execute()
        {
            byte[] data;
            using (MemoryStream outStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(outStream))
                {
                    uint valueLen = 0;
                    // BinaryWriter writes little-endian, so the packet is 1 type byte, 2 command
                    // bytes and a 4-byte zero length: 7 bytes.
                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((ushort)RzGSPacketCmdID.GS_CLEAR_UGL);
                    writer.Write(valueLen);
                }
                // MemoryStream.ToArray still works after the writer's disposal closes the stream,
                // and the disposal has flushed every byte first.
                data = outStream.ToArray();
            }
            return (Send(data));
        }

        protected override GameScannerErrorCode Deserialize(byte[] data)
        {
            byte packetType = data[PKT_TYPE_LOC];
            ushort cmdID = System.BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            uint valueLen = System.BitConverter.ToUInt32(data, PKT_LENGTH_LOC);
            int resultValue = System.BitConverter.ToInt32(data, PKT_DATA_LOC);
            // Any Int32 passes this cast, even one naming no enum member.
            return (GameScannerErrorCode)resultValue;
        }

        
    }
}
