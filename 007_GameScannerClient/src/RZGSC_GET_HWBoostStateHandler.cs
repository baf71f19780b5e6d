/*
 * Asks the game scanner service for a game's hardware boost state and returns it as a
 * GameAttributeState. Execute serializes the GameInfo into one length-prefixed payload and waits
 * in the base Send. Send throws TimeoutException after the default 30 seconds, or IOException on a
 * disconnect. Deserialize turns the first four bytes of the reply payload into the state.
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
    /// RZGSC_GET_HWBoostState session handler
    /// </summary>
    public class RZGSC_GET_HWBoostStateHandler : GS_HandlerBase<GameAttributeState>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="socket">client socket</param>
        public RZGSC_GET_HWBoostStateHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzService_GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_HWBOOST_STATE)
        { 
        }

        /// <summary>
        /// Send request and wait for a response
        /// </summary>
        /// <returns></returns>
        public GameAttributeState Execute(GameInfo gameInfo)
        {
            var data = new byte[0];
            using (var stream = new MemoryStream())
            {          
                using (var writer = new BinaryWriter(stream))
                {
                    var guidRaw = Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    // The length prefix is the serialized GameInfo byte count, so the packet is
                    // that many bytes plus the 7-byte header.
                    var length = (uint)guidRaw.Length;
                    
                    // Write to memory buffer
                    writer.Write((byte)(RzGSPacketType.GS_TYPE_REQUEST));
                    writer.Write((ushort)(RzGSPacketCmdID.GS_GET_HWBOOST_STATE));
                    writer.Write(length);
                    writer.Write(guidRaw);
                }
                // Send data request
                data = stream.ToArray();
                
            }

            // Send request and wait for a response
            return Send(data);
        }

        protected override GameAttributeState Deserialize(byte[] data)
        {
            var recvPktType = data[PKT_TYPE_LOC];
            var cmdID = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            var length = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            // Returned as is when the reply's length field is zero.
            var returnVal = GameAttributeState.NOT_FOUND;

            if (length > 0)
            {
                // Take out state value
                byte[] rawData = new byte[length];
                Array.Copy(data, PKT_DATA_LOC, rawData, 0, length);
                // ToUInt32 needs at least four payload bytes and throws otherwise; any further
                // bytes are ignored, and the enum cast keeps unnamed values.
                returnVal =(GameAttributeState)System.BitConverter.ToUInt32(rawData, 0);
            }
            return returnVal;
        }
    }
}
