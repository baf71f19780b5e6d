using System;
using System.Linq;
using System.IO;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// RZGSC_StopScan session handler
    /// </summary>
    internal class RZGSC_StopScanHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="socket">client socket</param>
        public RZGSC_StopScanHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzService_GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_STOP_SCAN)
        { 
        }

        /// <summary>
        /// Send request to server and waits for response
        /// </summary>
        /// <returns></returns>
        public GameScannerErrorCode Execute()
        {
            var data = new byte[0];
            using (var stream = new MemoryStream())
            {
                // The writer is disposed before ToArray is read, which flushes it.
                // MemoryStream.ToArray still works after the stream is closed.
                using (var writer = new BinaryWriter(stream))
                {
                    // The command has no payload, but a 4-byte zero length is still written. This
                    // keeps the 7-byte header layout: type byte, 2-byte command id, length.
                    var length = (uint)0;
                    // Write to memory buffer
                    writer.Write((byte)(RzGSPacketType.GS_TYPE_REQUEST));
                    writer.Write((ushort)(RzGSPacketCmdID.GS_STOP_SCAN));
                    writer.Write(length);
                }

                // Send data request
                data = stream.ToArray();

            }

            // Send request and wait for a response
            return Send(data);
        }

        /// <summary>
        /// Reads the reply. The result is the 4-byte signed value at the data offset, cast to
        /// GameScannerErrorCode.
        /// </summary>
        protected override GameScannerErrorCode Deserialize(byte[] data)
        {
            var recvPktType = data[PKT_TYPE_LOC];
            var cmdID = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            var length = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // A reply shorter than the data offset plus 4 bytes makes BitConverter throw.
            var fsKey = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)fsKey;
        }
    }
}
