/*
 * Looks up one game signature either by entry Guid or by game id string. Both Execute overloads
 * send the same GS_GETGAMESIGNATURE command and differ only in how the payload is encoded: the
 * Guid goes through the shared Common serializer, while the string is written as raw UTF-16 bytes.
 * Deserialize reads the reply payload as a serialized List<GameSignature> and returns its first
 * element, or a new GameSignature when the payload is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.GameScannerClient
{
    public class RZGSC_GetGameSignatureHandler : GS_HandlerBase<GameSignature>
    {
        public RZGSC_GetGameSignatureHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RzSysService, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GETGAMESIGNATURE)
        { 
        }

        public GameSignature Execute(Guid entryGuid)
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    // The Guid passes through the general object serializer, so its byte count is
                    // whatever that helper produces, not necessarily the 16 bytes of
                    // Guid.ToByteArray.
                    byte[] data0 = Ixtelin.GameScannerCommon.Common.SerializeObject2Bytes(typeof(Guid), entryGuid);
                    uint nDataLengthInBytes = (uint)data0.Length;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.GS_GETGAMESIGNATURE);
                    writer.Write(nDataLengthInBytes);
                    writer.Write(data0);                    
                }

                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        public GameSignature Execute(string gameID)
        {
            byte[] bytes = null;

            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    // The id is sent as UTF-16 with no terminator, so "G42" becomes 6 bytes and
                    // the length field reads 6. A null gameID makes GetBytes throw
                    // ArgumentNullException before anything is written.
                    byte[] data0 = Encoding.Unicode.GetBytes(gameID);
                    uint nDataLengthInBytes = (uint)data0.Length;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((UInt16)RzGSPacketCmdID.GS_GETGAMESIGNATURE);
                    writer.Write(nDataLengthInBytes);
                    writer.Write(data0);
                }

                bytes = ms.ToArray();
            }

            return Send(bytes);
        }

        protected override GameSignature Deserialize(byte[] data)
        {
            byte serviceType = data[PKT_TYPE_LOC];
            UInt16 packetCmdId = BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            uint nbytes = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);

            GameSignature resultPacket = new GameSignature();
            if (nbytes > 0)
            {
                byte[] result = new byte[nbytes];
                System.Array.Copy(data, PKT_DATA_LOC, result, 0, nbytes);

                List<GameSignature> gameSignatureList = (List<GameSignature>)Ixtelin.GameScannerCommon.Common.DeserializeBytes2Object(typeof(List<GameSignature>), result);

                // Only the first signature of the list is returned, so the list must hold at least
                // one element for this index to succeed.
                resultPacket = gameSignatureList[0];                
            }            

            return resultPacket;
        }
    }
}
