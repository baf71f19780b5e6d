/*
 * Builds a header-only GS_GET_LASTPLAYEDGAME request, passes it to the base class's Send, and
 * turns the reply into a GameLastPlayedInfo. Execute writes the fields in the order the offsets
 * used by Deserialize expect: a type byte, a 16-bit command id and a 32-bit payload length, all
 * little-endian as BinaryWriter writes them.
 */
using System;
using System.IO;
using System.Linq;

using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.GameScannerClient
{
    class RZGSC_GET_LastPlayedGameHandler : GS_HandlerBase<GameLastPlayedInfo>
    {
        public RZGSC_GET_LastPlayedGameHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzSysService, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_LASTPLAYEDGAME)
        { 
        }

        public GameLastPlayedInfo Execute()
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    // The request carries no payload, so the length field is zero and the whole
                    // packet is 7 bytes: 1 + 2 + 4.
                    uint nDataLengthInBytes = (uint)0;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.GS_GET_LASTPLAYEDGAME);
                    writer.Write(nDataLengthInBytes);              
                }

                // Taken after the writer's using block, so the writer has been disposed and
                // flushed; MemoryStream.ToArray still works on the closed stream.
                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        protected override GameLastPlayedInfo Deserialize(byte[] data)
        {
            byte serviceType = data[PKT_TYPE_LOC];
            UInt16 packetCmdId = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            uint nbytes = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            GameLastPlayedInfo resultPacket = new GameLastPlayedInfo();
            // A zero length leaves the newly constructed GameLastPlayedInfo as the result instead
            // of deserializing an empty buffer.
            if (nbytes > 0)
            {
                byte[] result = new byte[nbytes];
                System.Array.Copy(data, PKT_DATA_LOC, result, 0, nbytes);
                resultPacket = (GameLastPlayedInfo)Ixtelin.GameScannerCommon.Common.DeserializeBytes2Object(typeof(GameLastPlayedInfo), result);
            }

            return resultPacket;
        }
    }
}
