using System;
using System.Linq;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;
using System.IO;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Sends a request to get game settings
    /// </summary>
    public class RZGSC_SETTINGS_GetGameSettingsHandler : GS_HandlerBase<GameSettings>
    {
        /// <summary>
        /// Initializes a new instance of the RZGSC_SETTINGS_GetGameSettingsHandler class.
        /// </summary>
        /// <param name="socket">Socket for communication with the service.</param>
        public RZGSC_SETTINGS_GetGameSettingsHandler(ClientPipeSocket socket)
            : base(socket, RzServiceType.GameScanner, RzGSPacketType.GS_TYPE_REQUEST, RzGSPacketCmdID.GS_SETTINGS_GETGAMESETTINGS)
        {
        }

        /// <summary>
        /// Executes RZGSC_SETTINGS_GetGameSettingsHandler.
        /// </summary>
        /// <param name="gameInfo">gameInfo.</param>
        /// <returns>Game settings.</returns>
        public GameSettings Execute(GameInfo gameInfo)
        {
            // Request layout: type byte, 2-byte command id, 4-byte length of the serialized
            // GameInfo, then those bytes.
            byte[] sendBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    
                    // GameInfo is serialized first so its length can be written ahead of it. A
                    // 200-byte GameInfo yields a 207-byte request.
                    byte[] gameInfoBytes = Common.SerializeObject2Bytes(typeof(GameInfo), gameInfo);
                    UInt32 gameInfoLen = (UInt32)gameInfoBytes.Length;    
                    
                    bw.Write((byte)RzGSPacketType.GS_TYPE_REQUEST);                // Write Request Type
                    bw.Write((UInt16)RzGSPacketCmdID.GS_SETTINGS_GETGAMESETTINGS);     // Write Command Id
                    bw.Write(gameInfoLen);                                 // Write length
                    bw.Write(gameInfoBytes);                               // Write GameInfo

                }
                sendBytes = ms.ToArray();
            }
            return this.Send(sendBytes);
        }

        /// <summary>
        /// Deserialize packet from input received data.
        /// </summary>
        /// <param name="data">Input received data.</param>
        /// <returns>Game settings.</returns>
        protected override GameSettings Deserialize(byte[] data)
        {
            RzGSPacketType pkType = (RzGSPacketType)data[PKT_TYPE_LOC];
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, PKT_CMDID_LOC);
            UInt32 dataLen = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);
            GameSettings settings = null;
            // A zero length means no settings came back, and the caller gets null rather than an
            // empty object.
            if (dataLen > 0)
            {
                byte[] serializedGameSettings = new byte[dataLen];
                // dataLen bytes are copied starting at the data offset. If the reply holds fewer
                // bytes than that, Array.Copy throws.
                Array.Copy(data, PKT_DATA_LOC, serializedGameSettings, 0, dataLen);
                settings = (GameSettings)Common.DeserializeBytes2Object(typeof(GameSettings), serializedGameSettings);
            }
            return settings;
        }
    }
}
