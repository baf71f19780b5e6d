/*
 * Asks the game scanner service for the interaction time of a game and returns it as a DateTime.
 * Execute serializes the GameInfo into one length-prefixed payload and blocks in the base Send
 * until the reply is deserialized. Send throws TimeoutException after the default 30 seconds and
 * IOException on a disconnect. The reply payload is itself a serialized DateTime.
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
    /// <summary>
    /// RZGSC_GET_InteractTime session handler
    /// </summary>
    public class RZGSC_GET_InteractTimeHandler : GS_HandlerBase<DateTime>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="socket">client socket</param>
        public RZGSC_GET_InteractTimeHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzService_GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_INTERACT_TIME)
        { 
        }

        /// <summary>
        /// Send request and wait for a response
        /// </summary>
        /// <returns></returns>
        public DateTime Execute(GameInfo gameInfo)
        {
            var data = new byte[0];
            using (var stream = new MemoryStream())
            {          
                using (var writer = new BinaryWriter(stream))
                {
                    var guidRaw = Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    // The length prefix counts the serialized GameInfo bytes.
                    var length = (uint)guidRaw.Length;
                    
                    // Write to memory buffer
                    writer.Write((byte)(RzGSPacketType.GS_TYPE_REQUEST));
                    writer.Write((ushort)(RzGSPacketCmdID.GS_GET_INTERACT_TIME));
                    writer.Write(length);
                    writer.Write(guidRaw);
                }
                // Send data request
                data = stream.ToArray();

            }

            // Send request and wait for a response
            return Send(data);
        }

        protected override DateTime Deserialize(byte[] data)
        {
            var recvPktType = data[PKT_TYPE_LOC];
            var cmdID = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            var length = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // new DateTime() equals DateTime.MinValue, so callers see that value when the reply
            // has no payload.
            var returnVal = new DateTime();

            if (length > 0)
            {
                // Take out payload
                byte[] rawData = new byte[length];
                Array.Copy(data, PKT_DATA_LOC, rawData, 0, length);
                // Uses the same Common helper family that built the request payload; the header
                // bytes are left out by the copy above.
                returnVal =(DateTime) Common.DeserializeBytes2Object(typeof(DateTime), rawData);
            }
            return returnVal;
        }
    }
}
