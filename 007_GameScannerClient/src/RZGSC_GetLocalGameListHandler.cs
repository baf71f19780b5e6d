/*
 * Fetches the local game list from the game scanner service as a list of GameSignature. The
 * request is a bare header with command GS_GET_LGL and a zero length. The base Send blocks until
 * Deserialize has turned the reply payload into a list, and throws TimeoutException after 30
 * seconds by default or IOException on a disconnect. An instance serves one request, since Send
 * unregisters its callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// RZGSC_GetLocalGameList session handler
    /// </summary>
    internal class RZGSC_GetLocalGameListHandler : GS_HandlerBase<List<GameSignature>>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="socket">client socket</param>
        public RZGSC_GetLocalGameListHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzService_GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_LGL)
        { 
        }

        /// <summary>
        /// Send request and wait for a response
        /// </summary>
        /// <returns></returns>
        public List<GameSignature> Execute()
        {
            var data = new byte[0];
            using (var stream = new MemoryStream())
            {          
                using (var writer = new BinaryWriter(stream))
                {
                    // There are no arguments, so the length field is zero and the packet is just
                    // the 7-byte header.
                    var length = (uint)0;
                    // Write to memory buffer
                    writer.Write((byte)(RzGSPacketType.GS_TYPE_REQUEST));
                    writer.Write((ushort)(RzGSPacketCmdID.GS_GET_LGL));
                    writer.Write(length);
                }
                // Send data request
                data = stream.ToArray();

            }

            // Send request and wait for a response
            return Send(data);
        }

        protected override List<GameSignature> Deserialize(byte[] data)
        {
            var recvPktType = data[PKT_TYPE_LOC];
            var cmdID = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            var length = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // An empty reply payload returns this empty list.
            var gameUIDRecBuf = new List<GameSignature>();
            if (length > 0)
            {
                // Take out payload
                byte[] rawData = new byte[length];
                Array.Copy(data, PKT_DATA_LOC, rawData, 0, length);
                // The whole payload is one serialized List<GameSignature>, read with the Common
                // helper after being copied out past the header.
                gameUIDRecBuf = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), rawData);
            }
            return gameUIDRecBuf;
        }
    }
}
