/*
 * Fetches the master game list version as a string through a header-only request. The reply's
 * 32-bit length field, read as a signed int, gives the number of payload bytes to decode as
 * UTF-16.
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
    public class RZGSC_GetMasterGameListVersionHandler : GS_HandlerBase<string>
    {
        public RZGSC_GetMasterGameListVersionHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzSysService, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GETMASTERGAMELISTVERSION)
        { 
        }

        public string Execute()
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    uint nDataLengthInBytes = (uint)0;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.GS_GETMASTERGAMELISTVERSION);
                    // A zero length tells the receiver that the 7-byte header is the whole
                    // request.
                    writer.Write(nDataLengthInBytes);
                }

                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        protected override string Deserialize(byte[] data)
        {
            byte serviceType = data[PKT_TYPE_LOC];
            UInt16 packetCmdId = BitConverter.ToUInt16(data, PKT_CMDID_LOC);            
            int resultLength = BitConverter.ToInt32(data, PKT_LENGTH_LOC);

            // Decoding reads directly from the reply buffer at PKT_DATA_LOC. The byte count must
            // fit inside the buffer or GetString throws, and 12 bytes give six characters.
            string resultPacket = System.Text.Encoding.Unicode.GetString(data, PKT_DATA_LOC, resultLength);

            return resultPacket;
        }
    }
}
