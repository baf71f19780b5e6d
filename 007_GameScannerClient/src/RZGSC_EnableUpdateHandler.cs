/*
 * Asks the game scanner service to enable updates at a given frequency and returns its error code.
 * The frequency is serialized by Common.SerializeObject2Bytes and sent as one length-prefixed
 * payload after the type and command header. Send in the base class then blocks until the reply
 * arrives, and throws on a timeout or a disconnect.
 */
using System;
using System.Linq;
using System.IO;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    internal class RZGSC_EnableUpdateHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        public RZGSC_EnableUpdateHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzService_GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_ENABLE_UPDATE)
        { 
        }

        public GameScannerErrorCode Execute(int updateFrequency)
        {
            var data = new byte[0];
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // write update frequency
                    var obj = Common.SerializeObject2Bytes(typeof(int), updateFrequency);
                    // The length is the serializer's output size, not sizeof(int), so it follows
                    // whatever format SerializeObject2Bytes uses.
                    var length = (uint)obj.Length;
                    // Write to memory buffer
                    writer.Write((byte)(RzGSPacketType.GS_TYPE_REQUEST));
                    writer.Write((ushort)(RzGSPacketCmdID.GS_ENABLE_UPDATE));
                    writer.Write(length);
                    writer.Write(obj);
                }

                // Send data request
                data = stream.ToArray();
            }

            // Send request and wait for a response
            return Send(data);
        }

        protected override GameScannerErrorCode Deserialize(byte[] data)
        {
            var recvPktType = data[PKT_TYPE_LOC];
            var cmdID = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            var length = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // Reads the error code as a four-byte integer at the payload start; the cast keeps
            // values that have no named member.
            var fsKey = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)fsKey;
        }
    }
}
