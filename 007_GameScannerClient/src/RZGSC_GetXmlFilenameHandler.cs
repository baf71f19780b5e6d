/*
 * Sends a GS_GET_XML_FILENAME request for a GameListType and a fullPath flag, then returns the
 * string that the inherited Send yields. Unlike the other requests here, the body carries two
 * length-prefixed fields instead of one overall length. Deserialize reads an Int32 byte count at
 * PKT_LENGTH_LOC and decodes that many bytes from PKT_DATA_LOC.
 */
using System;
using System.IO;
using System.Text;
using Ixtelin.ServiceCommon;
using Ixtelin.ServiceClientBase;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    internal class RZGSC_GetXmlFilenameHandler : GS_HandlerBase<string>
    {
        public RZGSC_GetXmlFilenameHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.RZ_GAMESCANNER, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_GET_XML_FILENAME)
        {

        }

        public string Execute(GameListType type, bool fullPath)
        {   
            byte[] data;
            using (MemoryStream outStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(outStream))
                {
                    byte[] bType = BitConverter.GetBytes((int)type);
                    uint valueLengthOfGameType = (uint)bType.Length; 

                    // BitConverter.GetBytes(bool) yields one byte, so this length is 1 while the
                    // enum's is 4. The whole request is 1 + 2 + 4 + 4 + 4 + 1 = 16 bytes.
                    byte[] bFullPath = BitConverter.GetBytes(fullPath);
                    uint valueLengthOfFullPath = (uint)bFullPath.Length;

                    writer.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);
                    writer.Write((ushort)RzGSPacketCmdID.GS_GET_XML_FILENAME);

                    writer.Write(valueLengthOfGameType);
                    writer.Write(bType);
                    
                    writer.Write(valueLengthOfFullPath);
                    writer.Write(bFullPath);
                    
                }
                data = outStream.ToArray();
            }
            return (Send(data));
        }

        protected override string Deserialize(byte[] data)
        {
            byte packetType = data[PKT_TYPE_LOC];
            ushort cmdID = System.BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            int valueLen = System.BitConverter.ToInt32(data, PKT_LENGTH_LOC);
            // Encoding.Unicode is UTF-16 with two bytes per character, so a length of 10 gives 5
            // characters, and zero gives an empty string.
            return Encoding.Unicode.GetString(data, PKT_DATA_LOC, valueLen);
        }

        
    }
}
