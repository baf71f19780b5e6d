/*
 * Sends a configuration request carrying one path to the game scanner service and returns the
 * service's error code. Execute encodes the path, builds the packet and blocks in the base class
 * Send until the reply is deserialized or the wait times out. One instance serves one request,
 * because Send unregisters its receive and disconnect callbacks when it finishes.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    internal class RZGSC_ConfigHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        public RZGSC_ConfigHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzService_GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_CONFIG)
        { 
        }

        public GameScannerErrorCode Execute(String mglPath)
        {
            var data = new byte[0];
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // write mglPath
                    var mgl = System.Text.Encoding.Unicode.GetBytes(mglPath);
                    // Counts bytes, not characters: UTF-16 gives two bytes per character, so a
                    // 10-character path encodes to 20 bytes and makes a 27-byte packet after the
                    // 7-byte header.
                    var nameLength = (uint)mgl.Length;
                    // Write to memory buffer
                    writer.Write((byte)(RzGSPacketType.GS_TYPE_REQUEST));
                    writer.Write((ushort)(RzGSPacketCmdID.GS_CONFIG));
                    writer.Write(nameLength);
                    writer.Write(mgl);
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

            // The C# enum cast accepts any integer, so codes the enum does not name pass through
            // unchanged.
            var fsKey = BitConverter.ToInt32(data, PKT_DATA_LOC);
            return (GameScannerErrorCode)fsKey;
        }
    }
}
