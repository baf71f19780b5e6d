/*
 * Sends a payload-free GS_GET_RUNNINGGAMESYNC request and returns the List<GameSignature> that the
 * inherited Send yields. Deserialize builds that list from a reply buffer. The uint at
 * PKT_LENGTH_LOC gives the payload size, and that many bytes from PKT_DATA_LOC go through
 * Common.DeserializeBytes2Object.
 */
using System;
using System.IO;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using System.Collections.Generic;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    public class RZGSC_GetCurrentRunningGameHandler : GS_HandlerBase<List<GameSignature>>
    {
        public RZGSC_GetCurrentRunningGameHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RZ_GAMESCANNER, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_RUNNINGGAMESYNC)
        {

        }

        public List<GameSignature> Execute()
        {
            byte[] data;
            using (MemoryStream outStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(outStream))
                {
                    uint valueLen = 0;
                    // Same 7-byte header as the other payload-free requests: byte type, ushort
                    // command, zero uint length.
                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((ushort)RzGSPacketCmdID.GS_GET_RUNNINGGAMESYNC);
                    writer.Write(valueLen);
                }
                data = outStream.ToArray();
            }
            return (Send(data));
        }

        protected override List<GameSignature> Deserialize(byte[] data)
        {
            byte packetType = data[PKT_TYPE_LOC];
            ushort cmdID = System.BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            uint valueLen = System.BitConverter.ToUInt32(data, PKT_LENGTH_LOC);
            // Starting with an empty list means a zero length returns no games rather than null.
            List<GameSignature> resultData = new List<GameSignature>();
            if (valueLen > 0)
            {
                byte[] value = new byte[valueLen];
                // If the length runs past the end of data, Array.Copy throws instead of returning
                // a partial list.
                System.Array.Copy(data, PKT_DATA_LOC, value, 0, valueLen);
                resultData = (List<GameSignature>) Common.DeserializeBytes2Object(typeof(List<GameSignature>), value);
            }

            return resultData;
        }

        
    }
}
