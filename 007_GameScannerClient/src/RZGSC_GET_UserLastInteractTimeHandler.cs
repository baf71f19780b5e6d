/*
 * Fetches the last interaction time recorded for a game. Execute sends the serialized GameInfo as
 * the only payload after the 7-byte header. Deserialize copies exactly as many bytes as the
 * reply's length field names, starting at PKT_DATA_LOC, and hands them to the shared deserializer
 * as a DateTime.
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
    public class RZGSC_GET_UserLastInteractTimeHandler : GS_HandlerBase<DateTime>
    {
        public RZGSC_GET_UserLastInteractTimeHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzSysService, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_USERLASTINTERACT_TIME)
        { 
        }

        public DateTime Execute(GameInfo gameInfo)
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    // The GameInfo is serialized before any header byte is written, so a
                    // serialization failure leaves nothing half-written in the stream.
                    byte[] data0 = Ixtelin.GameScannerCommon.Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    uint nDataLengthInBytes = (uint)data0.Length;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.GS_GET_USERLASTINTERACT_TIME);
                    writer.Write(nDataLengthInBytes);
                    writer.Write(data0);                    
                }

                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        protected override DateTime Deserialize(byte[] data)
        {
            byte serviceType = data[PKT_TYPE_LOC];
            UInt16 packetCmdId = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            uint nbytes = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // A default DateTime, which is DateTime.MinValue, is returned when the reply reports
            // zero payload bytes.
            DateTime resultPacket = new DateTime();
            if (nbytes > 0)
            {
                // The copy isolates the payload so the deserializer never sees the header; a
                // length of 12 takes data[PKT_DATA_LOC] through data[PKT_DATA_LOC + 11].
                byte[] result = new byte[nbytes];
                System.Array.Copy(data, PKT_DATA_LOC, result, 0, nbytes);
                resultPacket = (DateTime)Ixtelin.GameScannerCommon.Common.DeserializeBytes2Object(typeof(DateTime), result);
            }

            return resultPacket;
        }
    }
}
