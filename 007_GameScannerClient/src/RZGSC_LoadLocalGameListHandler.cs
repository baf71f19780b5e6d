/*
 * Asks for a local game list to be loaded from the named file and returns the signatures it
 * yields. Execute encodes the file name as UTF-16 and sends it behind the type, command and length
 * header. Deserialize turns the reply payload into a List<GameSignature> with the shared Common
 * deserializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.GameScannerClient
{
    public class RZGSC_LoadLocalGameListHandler : GS_HandlerBase<List<GameSignature>>
    {
        public RZGSC_LoadLocalGameListHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzSysService, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_LOAD_LGL)
        { 
        }

        public List<GameSignature> Execute(string fileName)
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    // The name is sent as raw UTF-16 with no terminator, so its byte length is
                    // twice its character count: "games.lgl" has 9 characters and takes 18 bytes.
                    // A null fileName throws from GetBytes.
                    byte[] data0 = Encoding.Unicode.GetBytes(fileName);
                    uint nDataLengthInBytes = (uint)data0.Length;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.GS_LOAD_LGL);
                    writer.Write(nDataLengthInBytes);
                    writer.Write(data0);                    
                }

                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        protected override List<GameSignature> Deserialize(byte[] data)
        {
            byte serviceType = data[PKT_TYPE_LOC];
            UInt16 packetCmdId = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            uint nbytes = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // An empty list, not null, comes back when the reply's length field is zero.
            List<GameSignature> resultPacket = new List<GameSignature>();
            if (nbytes > 0)
            {
                byte[] result = new byte[nbytes];
                System.Array.Copy(data, PKT_DATA_LOC, result, 0, nbytes);
                resultPacket = (List<GameSignature>)Ixtelin.GameScannerCommon.Common.DeserializeBytes2Object(typeof(List<GameSignature>), result);
            }

            return resultPacket;
        }
    }
}
