/*
 * Records an interaction time for a game. Both the GameInfo and the DateTime go through the shared
 * Common serializer and are written as two length-prefixed fields after the type byte and command
 * id. The reply's Int32 at PKT_DATA_LOC is returned as a GameScannerErrorCode.
 */
using System;
using System.IO;
using System.Linq;

using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.GameScannerClient
{
    public class RZGSC_SET_InteractTimeHandler : GS_HandlerBase<GameScannerErrorCode>
    {
        public RZGSC_SET_InteractTimeHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzSysService, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_SET_INTERACT_TIME)
        { 
        }

        public GameScannerErrorCode Execute(GameInfo gameInfo, DateTime dateTime)
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    byte[] data0 = Ixtelin.GameScannerCommon.Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    uint nDataLengthInBytes = (uint)data0.Length;

                    // The DateTime uses the same Common helper pair that the
                    // GET_USERLASTINTERACT_TIME reply is deserialized with in this client, so its
                    // byte count comes from that helper rather than being a fixed eight bytes.
                    byte[] data1 = Ixtelin.GameScannerCommon.Common.SerializeObject2Bytes(typeof(DateTime), dateTime);
                    uint nData1LengthInBytes = (uint)data1.Length;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.GS_SET_INTERACT_TIME);
                    writer.Write(nDataLengthInBytes);
                    writer.Write(data0);
                    writer.Write(nData1LengthInBytes);
                    writer.Write(data1);                    
                }

                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        protected override GameScannerErrorCode Deserialize(byte[] data)
        {
            byte serviceType = data[PKT_TYPE_LOC];
            UInt16 packetCmdId = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            uint nbytes = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);
            
            int resultPacket = BitConverter.ToInt32(data, PKT_DATA_LOC);

            // A value without a named GameScannerErrorCode member still casts and is returned
            // unchanged.
            return (GameScannerErrorCode)resultPacket;
        }
    }
}
