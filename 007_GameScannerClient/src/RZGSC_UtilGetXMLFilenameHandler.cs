using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;
using System.IO;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Sends request to get XML filename.
    /// </summary>
    public class RZGSC_UtilGetXMLFilenameHandler : GS_HandlerBase<String>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_UtilGetXMLFilenameHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_UtilGetXMLFilenameHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_UTIL_GETXMLFILENAME)
        {
        }

        /// <summary>
        /// Executes RZGSC_UtilGetXMLFilenameHandler.
        /// </summary>
        /// <param name="glType">GameListType.</param>
        /// <param name="fullPath">full path or not</param>
        /// <returns>Name of XML file.</returns>
        public string Execute(GameListType glType, bool fullPath)
        {
            // Two length-prefixed fields follow the command id: the list type as a 4-byte int,
            // then the flag as 1 byte. Total 1+2+4+4+4+1 = 16 bytes.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // BitConverter uses host byte order, while BinaryWriter writes its numbers
                    // little-endian. The two agree on little-endian machines.
                    byte[] glTypeBytes = BitConverter.GetBytes((int)glType);
                    UInt32 glTypeLen = (UInt32)glTypeBytes.Length;

                    // BitConverter.GetBytes(bool) gives one byte, 1 for true and 0 for false, so
                    // fullPathLen is always 1.
                    byte[] fullPathBytes = BitConverter.GetBytes(fullPath);
                    UInt32 fullPathLen = (UInt32)fullPathBytes.Length;

                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_UTIL_GETXMLFILENAME);  // Write Command Id

                    bw.Write(glTypeLen);                                   // Write length                    
                    bw.Write(glTypeBytes);                                 // Write Game List type
                    
                    bw.Write(fullPathLen);                                 // Write length
                    bw.Write(fullPathBytes);                               // Write Full or Relative path

               }
                sendBytes = ms.ToArray();
            }
            return this.Send(sendBytes);
        }

        /// <summary>
        /// Deserialize packet from input received data.
        /// </summary>
        /// <param name="data">Input received data.</param>
        /// <returns>XML filename.</returns>
        protected override string Deserialize(byte[] data)
        {
            RzGSPacketType pkType = (RzGSPacketType)data[PKT_TYPE_LOC];
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            int dataLen = BitConverter.ToInt32(data, PKT_LENGTH_LOC);
            // The filename comes back as UTF-16LE. The length field counts bytes, so 10 bytes
            // decode to 5 characters.
            return Encoding.Unicode.GetString(data, PKT_DATA_LOC, dataLen);
        }

    }
}
