using System;
using System.IO;
using System.Linq;

using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.GameScannerClient
{
    class RZGSC_GET_LastPlayedGameHandler : GS_HandlerBase<GameLastPlayedInfo>
    {
        public RZGSC_GET_LastPlayedGameHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzSysService, RzGSPacketType.emRZGSCMD_REQUEST, RzGSPacketCmdID.emRZGSCMD_GET_LastPlayedGame)
        { 
        }

        public GameLastPlayedInfo Execute()
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    uint nDataLengthInBytes = (uint)0;

                    writer.Write((byte)RzGSPacketType.emRZGSCMD_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.emRZGSCMD_GET_LastPlayedGame);
                    writer.Write((UInt32)nDataLengthInBytes);              
                }

                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        protected override GameLastPlayedInfo Deserialize(byte[] data)
        {
            byte serviceType = data[0];
            UInt16 packetCmdId = BitConverter.ToUInt16(data, 1);
            uint nbytes = BitConverter.ToUInt32(data, 3);

            GameLastPlayedInfo resultPacket = new GameLastPlayedInfo();
            if (nbytes > 0)
            {
                byte[] result = new byte[nbytes];
                System.Array.Copy(data, 7, result, 0, nbytes);
                resultPacket = (GameLastPlayedInfo)Ixtelin.GameScannerCommon.Common.DeserializeBytes2Object(typeof(GameLastPlayedInfo), result);
            }

            return resultPacket;
        }
    }
}
