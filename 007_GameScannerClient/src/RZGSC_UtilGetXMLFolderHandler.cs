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
    /// Sends request to get XML folder.
    /// </summary>
    public class RZGSC_UtilGetXMLFolderHandler : GS_HandlerBase<String>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_UtilGetXMLFolderHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_UtilGetXMLFolderHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_UTIL_GETXMLFOLDER)
        {
        }

        /// <summary>
        /// Executes RZGSC_UtilGetXMLFolderHandler.
        /// </summary>
        /// <param name="glType">Game list type.</param>
        /// <returns>XML folder path.</returns>
        public string Execute(GameListType glType)
        {
            // One length-prefixed field, the list type as a 4-byte int: 1+2+4+4 = 11 bytes.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // GetBytes of an int always yields 4 bytes, so dataLen is 4. The bytes are in
                    // host order, unlike the BinaryWriter numbers around them.
                    byte[] dataBytes = BitConverter.GetBytes((int)glType);
                    UInt32 dataLen = (UInt32)dataBytes.Length;                    
                    
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_UTIL_GETXMLFOLDER);    // Write Commnad Id
                    bw.Write(dataLen);                                     // Write length
                    bw.Write(dataBytes);                                   // Write Game List type
                }
                sendBytes = ms.ToArray();
            }
            return this.Send(sendBytes);
        }

        /// <summary>
        /// Deserialize packet from input received data.
        /// </summary>
        /// <param name="data">Input received data.</param>
        /// <returns>XML folder path.</returns>
        protected override string Deserialize(byte[] data)
        {
            RzGSPacketType pkType = (RzGSPacketType)data[PKT_TYPE_LOC];
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            int dataLen = BitConverter.ToInt32(data, PKT_LENGTH_LOC);
            // The folder path is UTF-16LE text of dataLen bytes. A zero length gives an empty
            // string.
            return Encoding.Unicode.GetString(data, PKT_DATA_LOC, dataLen);
        }

    }
}
