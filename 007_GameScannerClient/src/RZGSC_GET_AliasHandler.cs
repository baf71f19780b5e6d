/*
 * Asks the game scanner service for the alias of a game and returns it as a string. Execute
 * serializes the GameInfo into a single length-prefixed payload and blocks in the base Send. When
 * the reply arrives, Deserialize decodes its payload as UTF-16 text, and an empty payload yields
 * an empty string rather than null. A handler instance serves one request, because Send removes
 * its receive and disconnect callbacks when it finishes.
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
    /// RZGSC_GET_Alias session handler
    /// </summary>
    public class RZGSC_GET_AliasHandler : GS_HandlerBase<String>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="socket">client socket</param>
        public RZGSC_GET_AliasHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzService_GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_ALIAS)
        {
           
        }

        /// <summary>
        /// Send request and wait for a response
        /// </summary>
        /// <returns></returns>
        public String Execute(GameInfo gameInfo)
        {
            var data = new byte[0];
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    var guidRaw = Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    var length = (uint)guidRaw.Length;

                    // Write to memory buffer
                    writer.Write((byte)(RzGSPacketType.GS_TYPE_REQUEST));
                    writer.Write((ushort)(RzGSPacketCmdID.GS_GET_ALIAS));
                    writer.Write(length);
                    writer.Write(guidRaw);
                }
                // Send data request
                data = stream.ToArray();

            }

            // Send request and wait for a response
            return Send(data);
        }

        protected override String Deserialize(byte[] data)
        {
            var recvPktType = data[PKT_TYPE_LOC];
            var cmdID = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            var length = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // Stays empty when the reply carries no payload.
            var retValue = "";
            if (length > 0)
            {
                // Take out name (Unicode)
                byte[] rawData = new byte[length];
                // Copies exactly the length the header claims, and Array.Copy throws if fewer
                // bytes arrived; a 6-byte payload decodes to 3 characters.
                Array.Copy(data, PKT_DATA_LOC, rawData, 0, length);
                retValue = System.Text.Encoding.Unicode.GetString(rawData);
            }
            return retValue;
        }
    }
}
