/*
 * Asks the game scanner service for extended information about one game, identified by a Guid and
 * a game ID string, and returns a GameExtendedInfo. The request carries two length-prefixed fields
 * in a fixed order: the serialized Guid, then the UTF-16 game ID. The base Send blocks until
 * Deserialize has parsed the reply, and throws on a timeout or a disconnect.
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
    /// <summary>
    /// RZGSC_GET_GetGameExtInfo session handler
    /// </summary>
    public class RZGSC_GET_GetGameExtInfoHandler : GS_HandlerBase<GameExtendedInfo>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="socket">client socket</param>
        public RZGSC_GET_GetGameExtInfoHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzService_GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_GETGAMEEXTINFO)
        { 
        }

        /// <summary>
        /// Send request and wait for a response
        /// </summary>
        /// <returns></returns>
        public GameExtendedInfo Execute(Guid guid, String gameID)
        {
            var data = new byte[0];
            using (var stream = new MemoryStream())
            {          
                using (var writer = new BinaryWriter(stream))
                {
                    var guidRaw = Common.SerializeObject2Bytes(typeof(Guid), guid);
                    var length = (uint)guidRaw.Length;
                    var gameIDRaw = System.Text.Encoding.Unicode.GetBytes(gameID);
                    var gameIDLength = (uint)gameIDRaw.Length;

                    // Write to memory buffer
                    writer.Write((byte)(RzGSPacketType.GS_TYPE_REQUEST));
                    writer.Write((ushort)(RzGSPacketCmdID.GS_GET_GETGAMEEXTINFO));
                    // Field order matters: the serialized Guid and its length come first, then the
                    // game ID; a 4-character ID adds a 4-byte length plus 8 bytes.
                    writer.Write(length);
                    writer.Write(guidRaw);
                    writer.Write(gameIDLength);
                    writer.Write(gameIDRaw);
                }
                // Send data request
                data = stream.ToArray();

            }

            // Send request and wait for a response
            return Send(data);
        }

        protected override GameExtendedInfo Deserialize(byte[] data)
        {
            var recvPktType = data[PKT_TYPE_LOC];
            var cmdID = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            var length = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // An empty reply payload yields a default-constructed GameExtendedInfo, not null.
            var returnInfo = new GameExtendedInfo();
            if (length > 0)
            {
                // Take out payload
                byte[] rawData = new byte[length];
                Array.Copy(data, PKT_DATA_LOC, rawData, 0, length);

                // Only the payload bytes are deserialized, because they were copied out past the
                // header, so the serializer sees no type, command or length bytes.
                returnInfo = (GameExtendedInfo)Common.DeserializeBytes2Object(typeof(GameExtendedInfo), rawData);
            }
            return returnInfo;
        }
    }
}
