using System;
using System.Linq;
using System.Text;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;
using System.IO;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Sends request to get expanded path.
    /// </summary>
    public class RZGSC_UtilGetExpandedPathHandler : GS_HandlerBase<String>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_UtilGetExpandedPathHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_UtilGetExpandedPathHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_UTIL_GETEXPANDEDPATH)
        {
        }

        /// <summary>
        /// Executes RZGSC_UtilGetExpandedPathHandler.
        /// </summary>
        /// <param name="originalPath">Original file path</param>
        /// <returns>Expanded path.</returns>
        public string Execute(string originalPath)
        {
            // Request layout: 1-byte packet type, 2-byte command id, 4-byte length, then the path
            // as UTF-16LE bytes. BinaryWriter writes every number little-endian.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    byte[] originalPathBytes = Encoding.Unicode.GetBytes(originalPath);
                    // The length is a byte count, not a character count. "C:\a" is 4 chars and 8
                    // bytes, so the request is 1+2+4+8 = 15 bytes. A null path throws here, before
                    // anything is sent.
                    UInt32 originalPathLen = (UInt32)originalPathBytes.Length;                    
                    
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                            // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_UTIL_GETEXPANDEDPATH);             // Write Commnad Id
                    bw.Write(originalPathLen);                                           // Write length
                    bw.Write(originalPathBytes);                                         // Write file path
                }
                sendBytes = ms.ToArray();
            }
            return this.Send(sendBytes);
        }

        /// <summary>
        /// Deserialize packet from input received data.
        /// </summary>
        /// <param name="data">Input received data.</param>
        /// <returns>Expanded path.</returns>
        protected override string Deserialize(byte[] data)
        {
            RzGSPacketType pkType = (RzGSPacketType)data[PKT_TYPE_LOC];
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            int dataLen = BitConverter.ToInt32(data, PKT_LENGTH_LOC);
            // The length field is read as the byte count of UTF-16LE text starting at
            // PKT_DATA_LOC. If it runs past the end of data, GetString throws.
            return Encoding.Unicode.GetString(data, PKT_DATA_LOC, dataLen);
        }
    }
}
