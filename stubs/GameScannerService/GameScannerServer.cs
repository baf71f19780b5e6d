// Stands in for the Windows "Ixtelin Game Scanner Service" (GSS): serves the pipe GameScannerPipe and keeps the game lists.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.GameScannerCommon;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace GameScannerService
{
    /// <summary>
    /// The stand-in service. Frames on the pipe: int32 service type, int64 packet id, int32 length, then the
    /// GS packet (u8 type, u16 command, u32 length of the first argument, the argument, then u32 length + data for
    /// each further argument). Every answer comes from its own state, the requests, the files and the process list.
    /// </summary>
    public class GameScannerServer
    {
        /// <summary>
        /// Pipe the service listens on
        /// </summary>
        public string PipeName { get; set; }

        /// <summary>
        /// Folder where the service keeps its lists (local, user, settings, history)
        /// </summary>
        public string DataFolder { get; set; }

        /// <summary>
        /// How often the process list is polled for started and stopped games, in milliseconds
        /// </summary>
        public int ProcessPollInterval { get; set; }

        private class Connection
        {
            public NamedPipeServerStream Pipe;
            public string UserKey = "0";
        }

        private readonly object m_lock = new object();
        private readonly List<Connection> m_connections = new List<Connection>();
        private CancellationTokenSource m_cancel;
        private Timer m_processTimer;
        private Timer m_updateTimer;
        private bool m_scanning;

        private List<GameSignature> m_localList = new List<GameSignature>();
        private readonly Dictionary<string, List<GameSignature>> m_userLists = new Dictionary<string, List<GameSignature>>();
        private readonly Dictionary<string, GameSettings> m_settings = new Dictionary<string, GameSettings>();
        private readonly Dictionary<string, int> m_running = new Dictionary<string, int>();
        private List<GameSignature> m_masterList = new List<GameSignature>();
        private string m_masterListPath;
        private string m_masterListVersion = string.Empty;
        private GameLastPlayedInfo m_lastPlayed;

        public GameScannerServer()
        {
            PipeName = Common.PipeName;
            DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixtelin", "GameScanner");
            ProcessPollInterval = 1000;
        }

        /// <summary>
        /// Starts serving the pipe and watching processes
        /// </summary>
        public void Start()
        {
            lock (m_lock)
            {
                if (m_cancel != null)
                    return;
                if (File.Exists(ListFile(GameListType.LOCAL_LIST, null)))
                    m_localList = Load<List<GameSignature>>(ListFile(GameListType.LOCAL_LIST, null));
                NamedPipeServerStream first = NewPipe();
                m_cancel = new CancellationTokenSource();
                CancellationToken token = m_cancel.Token;
                Task.Run(() => AcceptLoop(first, token));
                m_processTimer = new Timer(PollProcesses, null, 0, ProcessPollInterval);
            }
        }

        /// <summary>
        /// Stops serving: every client loses its pipe
        /// </summary>
        public void Stop()
        {
            lock (m_lock)
            {
                if (m_cancel == null)
                    return;
                m_cancel.Cancel();
                m_cancel = null;
                m_processTimer.Dispose();
                if (m_updateTimer != null)
                    m_updateTimer.Dispose();
                m_updateTimer = null;
                foreach (Connection c in m_connections)
                    c.Pipe.Dispose();
                m_connections.Clear();
            }
        }

        private NamedPipeServerStream NewPipe()
        {
            return new NamedPipeServerStream(PipeName, PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private async Task AcceptLoop(NamedPipeServerStream pipe, CancellationToken token)
        {
            for (; !token.IsCancellationRequested; pipe = NewPipe())
            {
                try
                {
                    await pipe.WaitForConnectionAsync(token);
                }
                catch (Exception)
                {
                    pipe.Dispose();
                    return;
                }
                Connection c = new Connection { Pipe = pipe };
                lock (m_lock)
                {
                    m_connections.Add(c);
                }
                Thread reader = new Thread(() => ReadLoop(c));
                reader.IsBackground = true;
                reader.Start();
            }
        }

        private void ReadLoop(Connection c)
        {
            try
            {
                byte[] header = new byte[ClientPipeSocket.FrameHeaderLength];
                while (true)
                {
                    c.Pipe.ReadExactly(header, 0, header.Length);
                    int serviceType = BitConverter.ToInt32(header, 0);
                    long packetId = BitConverter.ToInt64(header, 4);
                    byte[] request = new byte[BitConverter.ToInt32(header, 12)];
                    c.Pipe.ReadExactly(request, 0, request.Length);

                    RzGSPacketCmdID cmd = (RzGSPacketCmdID)BitConverter.ToUInt16(request, PKT_CMDID_LOC);
                    byte[] payload;
                    lock (m_lock)
                    {
                        payload = Handle(c, cmd, Segments(request));
                    }
                    WriteFrame(c, serviceType, packetId, Packet(RzGSPacketType.GS_TYPE_RESPONSE, cmd, payload));
                    if (cmd == RzGSPacketCmdID.GS_GET_RUNNINGGAME)
                        SendEvent(RzGSPacketCmdID.GS_GETGAME_FINISH_EVENT, Xml(RunningGames()));
                }
            }
            catch (Exception)
            {
                // client gone
            }
            lock (m_lock)
            {
                m_connections.Remove(c);
            }
            c.Pipe.Dispose();
        }

        private static List<byte[]> Segments(byte[] request)
        {
            List<byte[]> segments = new List<byte[]>();
            int pos = PKT_LENGTH_LOC;
            while (pos + 4 <= request.Length)
            {
                int length = (int)BitConverter.ToUInt32(request, pos);
                segments.Add(request.Skip(pos + 4).Take(length).ToArray());
                pos += 4 + length;
            }
            return segments;
        }

        /// <summary>
        /// Answers one request; returns the payload of the response
        /// </summary>
        private byte[] Handle(Connection c, RzGSPacketCmdID cmd, List<byte[]> args)
        {
            List<GameSignature> userList = UserList(c.UserKey);
            switch (cmd)
            {
                case RzGSPacketCmdID.GS_CONFIG:
                    m_masterListPath = ExpandPath(Str(args[0]));
                    return Code(LoadMasterList());
                case RzGSPacketCmdID.GS_CONFIG_SET_USER:
                    c.UserKey = BitConverter.ToInt32(args[0], 0) + "_" + Str(args[1]);
                    return Code(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_START_SCAN:
                    if (m_scanning)
                        return Code(GameScannerErrorCode.GS_SCAN_IN_PROGRESS);
                    m_scanning = true;
                    Task.Run(() => Scan());
                    return Code(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_STOP_SCAN:
                    m_scanning = false;
                    return Code(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_ENABLE_UPDATE:
                    int minutes = (int)DeserializeBytes2Object(typeof(int), args[0]);
                    if (m_updateTimer != null)
                        m_updateTimer.Dispose();
                    m_updateTimer = new Timer(CheckUpdate, null, 0, minutes * 60000);
                    return Code(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_DISABLE_UPDATE:
                    if (m_updateTimer != null)
                        m_updateTimer.Dispose();
                    m_updateTimer = null;
                    return Code(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_GETMASTERGAMELISTVERSION:
                    return Encoding.Unicode.GetBytes(m_masterListVersion);

                case RzGSPacketCmdID.GS_GET_LGL:
                    return Xml(m_localList);
                case RzGSPacketCmdID.GS_ADD_DETECTED_GAME:
                    {
                        string exePath = ExpandPath(Str(args[0]));
                        if (!File.Exists(exePath))
                            return Code(GameScannerErrorCode.GS_GAME_NOT_FOUND);
                        if (m_localList.Any(s => s.LaunchExe == exePath))
                            return Code(GameScannerErrorCode.GS_LOCAL_LIST_ITEM_FOUND);
                        GameSignature sig = new GameSignature();
                        sig.DisplayName = Path.GetFileNameWithoutExtension(exePath);
                        sig.GameID = Path.GetFileNameWithoutExtension(exePath);
                        sig.EntryGUID = Guid.NewGuid();
                        sig.LaunchExe = exePath;
                        sig.DefaultExe = Path.GetFileName(exePath);
                        sig.DefaultFolder = Path.GetDirectoryName(exePath);
                        sig.ProcessName = Path.GetFileNameWithoutExtension(exePath);
                        sig.DetectingMethod = GameSignature.DetectMethod.EXE_PATH;
                        m_localList.Add(sig);
                        LocalListChanged();
                        return Code(GameScannerErrorCode.GS_SUCCESS);
                    }
                case RzGSPacketCmdID.GS_REMOVE_GAME_IN_LGL:
                    return Code(Remove(m_localList, (GameSignature)DeserializeBytes2Object(typeof(GameSignature), args[0]))
                        ? LocalListChanged() : GameScannerErrorCode.GS_LOCAL_LIST_ITEM_NOT_FOUND);
                case RzGSPacketCmdID.GS_CLEAR_LGL:
                    m_localList.Clear();
                    return Code(LocalListChanged());
                case RzGSPacketCmdID.GS_SAVE_LGL:
                    Save(ExpandPath(Str(args[0])), m_localList);
                    return Code(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_LOAD_LGL:
                    {
                        string file = ExpandPath(Str(args[0]));
                        if (!File.Exists(file))
                            return new byte[0];
                        m_localList = Load<List<GameSignature>>(file);
                        LocalListChanged();
                        return Xml(m_localList);
                    }
                case RzGSPacketCmdID.GS_MERGE_GSL:
                    return Code(Merge(m_localList, Str(args[0]), args[1][0] == 1) ? LocalListChanged() : GameScannerErrorCode.GS_LOCAL_LIST_NOT_FOUND);

                case RzGSPacketCmdID.GS_GET_UGL:
                    return Xml(userList);
                case RzGSPacketCmdID.GS_ADD_GAME_TO_UGL:
                    {
                        GameSignature sig = (GameSignature)DeserializeBytes2Object(typeof(GameSignature), args[0]);
                        if (userList.Any(s => Same(s, sig)))
                            return Code(GameScannerErrorCode.GS_USER_LIST_ITEM_FOUND);
                        userList.Add(sig);
                        return Code(UserListChanged(c.UserKey));
                    }
                case RzGSPacketCmdID.GS_ADD_STEAM_URL_TO_UGL:
                    {
                        string urlFile = ExpandPath((string)DeserializeBytes2Object(typeof(string), args[0]));
                        string url = File.Exists(urlFile) ? File.ReadAllLines(urlFile).Where(l => l.StartsWith("URL=")).Select(l => l.Substring(4)).FirstOrDefault() : null;
                        if (url == null)
                            return Code(GameScannerErrorCode.GS_BAD_INFO);
                        GameSignature sig = new GameSignature();
                        sig.DisplayName = Path.GetFileNameWithoutExtension(urlFile);
                        sig.EntryGUID = Guid.NewGuid();
                        sig.LaunchUrl = url;
                        sig.DefaultSteamID = url.Substring(url.LastIndexOf('/') + 1);
                        sig.GameID = sig.DefaultSteamID;
                        sig.Source = GameSignature.GameSource.STEAM;
                        sig.DetectingMethod = GameSignature.DetectMethod.STEAM_ID;
                        userList.Add(sig);
                        return Code(UserListChanged(c.UserKey));
                    }
                case RzGSPacketCmdID.GS_REMOVE_GAME_IN_UGL:
                    return Code(Remove(userList, (GameSignature)DeserializeBytes2Object(typeof(GameSignature), args[0]))
                        ? UserListChanged(c.UserKey) : GameScannerErrorCode.GS_USER_LIST_ITEM_NOT_FOUND);
                case RzGSPacketCmdID.GS_CLEAR_UGL:
                    userList.Clear();
                    return Code(UserListChanged(c.UserKey));
                case RzGSPacketCmdID.GS_MERGE_UGL:
                    return Code(Merge(userList, Str(args[0]), args[1][0] == 1) ? UserListChanged(c.UserKey) : GameScannerErrorCode.GS_USER_LIST_NOT_FOUND);

                case RzGSPacketCmdID.GS_GETGAMESIGNATURE:
                    {
                        // the request carries either a DataContract <guid> (UTF-8) or a game id (UTF-16)
                        bool isGuid = args[0].Length > 1 && args[0][0] == '<' && args[0][1] != 0;
                        GameSignature sig = isGuid ? Find(c, (Guid)DeserializeBytes2Object(typeof(Guid), args[0]), null) : Find(c, Guid.Empty, Str(args[0]));
                        return sig == null ? new byte[0] : Xml(new List<GameSignature> { sig });
                    }
                case RzGSPacketCmdID.GS_GET_GETGAMEEXTINFO:
                    {
                        GameSignature sig = Find(c, (Guid)DeserializeBytes2Object(typeof(Guid), args[0]), Str(args[1]));
                        if (sig == null)
                            return new byte[0];
                        GameExtendedInfo info = new GameExtendedInfo();
                        info._DisplayName = sig.DisplayName;
                        info._EntryGUID = sig.EntryGUID;
                        info._GameID = sig.GameID;
                        return SerializeObject2Bytes(typeof(GameExtendedInfo), info);
                    }
                case RzGSPacketCmdID.GS_UTIL_GETOVERLAYSUPPORTOPTION:
                    {
                        GameSignature sig = Find(c, (Guid)DeserializeBytes2Object(typeof(Guid), args[0]), Str(args[1]));
                        GameAttributeOption option = sig == null ? GameAttributeOption.NOT_FOUND
                            : sig.OverlayDefault == GameSignature.OverlayDefaultSetting.TRUE ? GameAttributeOption.TRUE : GameAttributeOption.FALSE;
                        return BitConverter.GetBytes((int)option);
                    }

                case RzGSPacketCmdID.GS_SET_ALIAS:
                    return SetAttribute(c, args, s => s.ATT_DisplayAlias = Str(args[1]));
                case RzGSPacketCmdID.GS_SET_FAVORITE_STATE:
                    return SetAttribute(c, args, s => s.ATT_IsFavorite = args[1][0] == 1);
                case RzGSPacketCmdID.GS_SET_HIDDEN_STATE:
                    return SetAttribute(c, args, s => s.ATT_IsHidden = args[1][0] == 1);
                case RzGSPacketCmdID.GS_SET_OVERLAY_STATE:
                    return SetAttribute(c, args, s => s.ATT_IsOverlayON = args[1][0] == 1);
                case RzGSPacketCmdID.GS_SET_HWBOOST_STATE:
                    return SetAttribute(c, args, s => s.ATT_IsHWBoostON = args[1][0] == 1);
                case RzGSPacketCmdID.GS_SET_WORKINGDIRECTORY:
                    return SetAttribute(c, args, s => s.ATT_WorkingDirectory = Str(args[1]));
                case RzGSPacketCmdID.GS_SET_USERLAUNCHPARAMETERS:
                    return SetAttribute(c, args, s => s.ATT_UserLaunchParams = Str(args[1]));
                case RzGSPacketCmdID.GS_SET_USERTOTALPLAYEDTIME:
                    return SetAttribute(c, args, s => s.ATT_UserTotalPlayedTime = BitConverter.ToInt32(args[1], 0));
                case RzGSPacketCmdID.GS_SET_USERLASTINTERACT_TIME:
                    return SetAttribute(c, args, s => s.ATT_UserLastInteractTime = ((DateTime)DeserializeBytes2Object(typeof(DateTime), args[1])).ToUniversalTime());
                case RzGSPacketCmdID.GS_UPDATE_GAMEPARAMETERS:
                    return SetAttribute(c, args, s => { s.ATT_DisplayAlias = Str(args[1]); s.ATT_UserLaunchParams = Str(args[2]); s.ATT_IsOverlayON = args[3][0] == 1; });
                case RzGSPacketCmdID.GS_SET_INTERACT_TIME:
                    {
                        GameSignature sig = Find(c, GameOf(args[0]));
                        if (sig == null)
                            return Code(GameScannerErrorCode.GS_GAME_NOT_FOUND);
                        sig.LastInteractTime = (DateTime)DeserializeBytes2Object(typeof(DateTime), args[1]);
                        return Code(GameScannerErrorCode.GS_SUCCESS);
                    }

                case RzGSPacketCmdID.GS_GET_ALIAS:
                    return GetAttribute(c, args, s => Encoding.Unicode.GetBytes(s.ATT_DisplayAlias ?? string.Empty), new byte[0]);
                case RzGSPacketCmdID.GS_GET_FAVORITE_STATE:
                    return GetAttribute(c, args, s => State(s.ATT_IsFavorite), State(null));
                case RzGSPacketCmdID.GS_GET_HIDDEN_STATE:
                    return GetAttribute(c, args, s => State(s.ATT_IsHidden), State(null));
                case RzGSPacketCmdID.GS_GET_OVERLAY_STATE:
                    return GetAttribute(c, args, s => State(s.ATT_IsOverlayON), State(null));
                case RzGSPacketCmdID.GS_GET_HWBOOST_STATE:
                    return GetAttribute(c, args, s => State(s.ATT_IsHWBoostON), State(null));
                case RzGSPacketCmdID.GS_GET_WORKINGDIRECTORY:
                    return GetAttribute(c, args, s => Encoding.Unicode.GetBytes(s.ATT_WorkingDirectory ?? string.Empty), new byte[0]);
                case RzGSPacketCmdID.GS_GET_USERLAUNCHPARAMETERS:
                    return GetAttribute(c, args, s => Encoding.Unicode.GetBytes(s.ATT_UserLaunchParams ?? string.Empty), new byte[0]);
                case RzGSPacketCmdID.GS_GET_USERTOTALPLAYEDTIME:
                    return GetAttribute(c, args, s => BitConverter.GetBytes(s.ATT_UserTotalPlayedTime), BitConverter.GetBytes(int.MinValue));
                case RzGSPacketCmdID.GS_GET_USERLASTINTERACT_TIME:
                    return GetAttribute(c, args, s => Xml(s.ATT_UserLastInteractTime), new byte[0]);
                case RzGSPacketCmdID.GS_GET_INTERACT_TIME:
                    {
                        GameSignature sig = Find(c, GameOf(args[0]));
                        return sig == null ? new byte[0] : Xml(sig.LastInteractTime);
                    }

                case RzGSPacketCmdID.GS_SET_LASTPLAYEDGAME:
                    m_lastPlayed = new GameLastPlayedInfo();
                    m_lastPlayed.GameInfo = GameOf(args[0]);
                    m_lastPlayed.LastPlayedDateTime = (DateTime)DeserializeBytes2Object(typeof(DateTime), args[1]);
                    Save(ListFile(GameListType.HISTORY_LIST, c.UserKey), m_lastPlayed);
                    return Code(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_GET_LASTPLAYEDGAME:
                    return m_lastPlayed == null ? new byte[0] : SerializeObject2Bytes(typeof(GameLastPlayedInfo), m_lastPlayed);

                case RzGSPacketCmdID.GS_SETTINGS_GETGAMESETTINGS:
                    {
                        GameSignature sig = Find(c, GameOf(args[0]));
                        return sig == null || !m_settings.ContainsKey(Key(sig)) ? new byte[0] : SerializeObject2Bytes(typeof(GameSettings), m_settings[Key(sig)]);
                    }
                case RzGSPacketCmdID.GS_SETTINGS_REMOVEGAMESETTINGS:
                    {
                        GameSignature sig = Find(c, GameOf(args[0]));
                        if (sig == null || !m_settings.Remove(Key(sig)))
                            return Code(GameScannerErrorCode.GS_GAME_NOT_FOUND);
                        Save(ListFile(GameListType.SETTINGS_LIST, null), m_settings.Values.ToList());
                        return Code(GameScannerErrorCode.GS_SUCCESS);
                    }
                case RzGSPacketCmdID.GS_SETTINGS_CLEARGAMESETTINGS:
                    m_settings.Clear();
                    Save(ListFile(GameListType.SETTINGS_LIST, null), m_settings.Values.ToList());
                    return Code(GameScannerErrorCode.GS_SUCCESS);

                case RzGSPacketCmdID.GS_GET_RUNNINGGAME:
                    return Code(GameScannerErrorCode.GS_SUCCESS);

                case RzGSPacketCmdID.GS_UTIL_GETEXPANDEDPATH:
                    return Encoding.Unicode.GetBytes(ExpandPath(Str(args[0])));
                case RzGSPacketCmdID.GS_UTIL_GETVERSION:
                    return Encoding.Unicode.GetBytes(typeof(Common).Assembly.GetName().Version.ToString());
                case RzGSPacketCmdID.GS_UTIL_GETSERVICEVERSION:
                    return Encoding.Unicode.GetBytes(FileVersionInfo.GetVersionInfo(typeof(GameScannerServer).Assembly.Location).FileVersion);
                case RzGSPacketCmdID.GS_GET_XML_FILENAME:
                case RzGSPacketCmdID.GS_UTIL_GETXMLFILENAME:
                    {
                        string file = ListFile((GameListType)BitConverter.ToInt32(args[0], 0), c.UserKey);
                        return Encoding.Unicode.GetBytes(args[1][0] == 1 ? file : Path.GetFileName(file));
                    }
                case RzGSPacketCmdID.GS_UTIL_GETXMLFOLDER:
                    return Encoding.Unicode.GetBytes(Path.GetDirectoryName(ListFile((GameListType)BitConverter.ToInt32(args[0], 0), c.UserKey)));
            }
            return Code(GameScannerErrorCode.GSC_NOT_IMPLEMENTED);
        }

        #region game attributes
        private byte[] SetAttribute(Connection c, List<byte[]> args, Action<GameSettings> set)
        {
            GameSignature sig = Find(c, GameOf(args[0]));
            if (sig == null)
                return Code(GameScannerErrorCode.GS_GAME_NOT_FOUND);
            GameSettings settings = SettingsOf(sig);
            m_settings[Key(sig)] = settings;
            set(settings);
            Save(ListFile(GameListType.SETTINGS_LIST, null), m_settings.Values.ToList());
            SendEvent(RzGSPacketCmdID.GS_SETTINGS_LIST_UPDATE_EVENT, SerializeObject2Bytes(typeof(GameSettings), settings));
            return Code(GameScannerErrorCode.GS_SUCCESS);
        }

        private byte[] GetAttribute(Connection c, List<byte[]> args, Func<GameSettings, byte[]> get, byte[] notFound)
        {
            GameSignature sig = Find(c, GameOf(args[0]));
            return sig == null ? notFound : get(SettingsOf(sig));
        }

        /// <summary>
        /// The settings kept for a game, or its defaults taken from its signature
        /// </summary>
        private GameSettings SettingsOf(GameSignature sig)
        {
            GameSettings settings;
            if (m_settings.TryGetValue(Key(sig), out settings))
                return settings;
            settings = new GameSettings();
            settings.INFO_DisplayName = sig.DisplayName;
            settings.INFO_EntryGUID = sig.EntryGUID;
            settings.INFO_GameID = sig.GameID;
            settings.INFO_LaunchExe = sig.LaunchExe;
            settings.ATT_IsOverlayON = sig.OverlayEnabled;
            settings.ATT_IsHWBoostON = sig.HWBoostEnabled;
            return settings;
        }

        private static byte[] State(bool? value)
        {
            GameAttributeState state = value == null ? GameAttributeState.NOT_FOUND : value.Value ? GameAttributeState.TRUE : GameAttributeState.FALSE;
            return BitConverter.GetBytes((uint)state);
        }
        #endregion

        #region lists
        private GameSignature Find(Connection c, GameInfo info)
        {
            return Find(c, info.INFO_EntryGUID, info.INFO_GameID);
        }

        /// <summary>
        /// A game of the local list, the user's list or the master list, by entry Guid or game id
        /// </summary>
        private GameSignature Find(Connection c, Guid guid, string gameID)
        {
            return m_localList.Concat(UserList(c.UserKey)).Concat(m_masterList).FirstOrDefault(s =>
                (guid != Guid.Empty && s.EntryGUID == guid) || (!string.IsNullOrEmpty(gameID) && s.GameID == gameID));
        }

        private static bool Same(GameSignature a, GameSignature b)
        {
            return (a.EntryGUID != Guid.Empty && a.EntryGUID == b.EntryGUID) || (a.EntryGUID == Guid.Empty && a.GameID == b.GameID);
        }

        private static string Key(GameSignature sig)
        {
            return sig.EntryGUID != Guid.Empty ? sig.EntryGUID.ToString() : sig.GameID;
        }

        private static bool Remove(List<GameSignature> list, GameSignature sig)
        {
            return list.RemoveAll(s => Same(s, sig)) > 0;
        }

        /// <summary>
        /// Adds the games of an older list file that the list does not have yet
        /// </summary>
        private static bool Merge(List<GameSignature> list, string oldPath, bool deleteAfterMerge)
        {
            string file = ExpandPath(oldPath);
            if (!File.Exists(file))
                return false;
            foreach (GameSignature sig in Load<List<GameSignature>>(file))
            {
                if (!list.Any(s => Same(s, sig)))
                    list.Add(sig);
            }
            if (deleteAfterMerge)
                File.Delete(file);
            return true;
        }

        private List<GameSignature> UserList(string userKey)
        {
            List<GameSignature> list;
            if (!m_userLists.TryGetValue(userKey, out list))
            {
                string file = ListFile(GameListType.USER_LIST, userKey);
                list = File.Exists(file) ? Load<List<GameSignature>>(file) : new List<GameSignature>();
                m_userLists[userKey] = list;
            }
            return list;
        }

        private GameScannerErrorCode LocalListChanged()
        {
            Save(ListFile(GameListType.LOCAL_LIST, null), m_localList);
            SendEvent(RzGSPacketCmdID.GS_LGL_UPDATED_EVENT, Xml(m_localList));
            SendEvent(RzGSPacketCmdID.GS_LGL_XML_UPDATED_EVENT, Xml(m_localList));
            return GameScannerErrorCode.GS_SUCCESS;
        }

        private GameScannerErrorCode UserListChanged(string userKey)
        {
            Save(ListFile(GameListType.USER_LIST, userKey), UserList(userKey));
            SendEvent(RzGSPacketCmdID.GS_UGL_XML_UPDATED_EVENT, Xml(UserList(userKey)));
            return GameScannerErrorCode.GS_SUCCESS;
        }

        /// <summary>
        /// The file where the service keeps a list
        /// </summary>
        private string ListFile(GameListType type, string userKey)
        {
            switch (type)
            {
                case GameListType.MASTER_LIST:
                    return m_masterListPath ?? Path.Combine(DataFolder, "MasterGameList.xml");
                case GameListType.LOCAL_LIST:
                    return Path.Combine(DataFolder, "local_game_list.xml");
                case GameListType.USER_LIST:
                    return Path.Combine(DataFolder, "UserGameLists", "userGameList_" + userKey + ".xml");
                case GameListType.SETTINGS_LIST:
                    return Path.Combine(DataFolder, "game_settings_list.xml");
                default:
                    return Path.Combine(DataFolder, "UserGameLists", "last_played_" + userKey + ".xml");
            }
        }

        private GameScannerErrorCode LoadMasterList()
        {
            if (m_masterListPath == null || !File.Exists(m_masterListPath))
                return GameScannerErrorCode.GS_MASTER_LIST_NOT_FOUND;
            m_masterList = Load<List<GameSignature>>(m_masterListPath);
            m_masterListVersion = File.GetLastWriteTimeUtc(m_masterListPath).ToString("yyyy.M.d.HHmmss");
            return GameScannerErrorCode.GS_SUCCESS;
        }

        /// <summary>
        /// Update check: reloads the master list when its file changed since it was loaded
        /// </summary>
        private void CheckUpdate(object state)
        {
            GameScannerErrorCode result;
            lock (m_lock)
            {
                if (m_updateTimer == null)
                    return;
                string before = m_masterListVersion;
                result = LoadMasterList();
                if (result == GameScannerErrorCode.GS_SUCCESS && before != m_masterListVersion)
                    SendEvent(RzGSPacketCmdID.GS_MGL_XML_UPDATED_EVENT, Encoding.Unicode.GetBytes(m_masterListVersion));
            }
            SendEvent(RzGSPacketCmdID.GS_UPDATE_CHECKING_COMPLETE_EVENT, BitConverter.GetBytes((int)result));
        }

        /// <summary>
        /// Scan: every master list game whose exe is on this machine joins the local list
        /// </summary>
        private void Scan()
        {
            List<GameSignature> found;
            lock (m_lock)
            {
                foreach (GameSignature sig in m_masterList)
                {
                    if (!m_scanning)
                        break;
                    string exe = !string.IsNullOrEmpty(sig.LaunchExe) ? ExpandPath(sig.LaunchExe)
                        : Path.Combine(ExpandPath(sig.DefaultFolder ?? string.Empty), sig.DefaultExe ?? string.Empty);
                    if (!File.Exists(exe) || m_localList.Any(s => Same(s, sig)))
                        continue;
                    sig.LaunchExe = exe;
                    sig.DetectingMethod = GameSignature.DetectMethod.EXE_PATH_AUTODETECT;
                    m_localList.Add(sig);
                    SendEvent(RzGSPacketCmdID.GS_GAME_FOUND_EVENT, SerializeObject2Bytes(typeof(GameSignature), sig));
                }
                m_scanning = false;
                LocalListChanged();
                found = m_localList.ToList();
            }
            SendEvent(RzGSPacketCmdID.GS_SCAN_FINISH_EVENT, Xml(found));
        }
        #endregion

        #region running games
        private List<GameSignature> RunningGames()
        {
            lock (m_lock)
            {
                return AllGames().Where(s => m_running.ContainsKey(Key(s))).ToList();
            }
        }

        private IEnumerable<GameSignature> AllGames()
        {
            return m_localList.Concat(m_userLists.Values.SelectMany(l => l)).Where(s => !string.IsNullOrEmpty(s.ProcessName))
                .GroupBy(Key).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Finds the processes named like a listed game's ProcessName and sends started/stopped events
        /// </summary>
        private void PollProcesses(object state)
        {
            Dictionary<string, int> processes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    processes[p.ProcessName] = p.Id;
                }
                catch (Exception)
                {
                    // the process ended meanwhile
                }
                p.Dispose();
            }
            lock (m_lock)
            {
                if (m_cancel == null)
                    return;
                foreach (GameSignature sig in AllGames())
                {
                    int pid;
                    bool running = processes.TryGetValue(sig.ProcessName, out pid);
                    if (running && !m_running.ContainsKey(Key(sig)))
                    {
                        m_running[Key(sig)] = pid;
                        sig.StartTime = DateTime.Now;
                        GameEvent(RzGSPacketCmdID.GS_GAME_STARTED_EVENT, RzGSPacketCmdID.GS_GAME_STARTED_WITH_PID_EVENT, sig, pid);
                    }
                    else if (!running && m_running.TryGetValue(Key(sig), out pid))
                    {
                        m_running.Remove(Key(sig));
                        sig.StopTime = DateTime.Now;
                        GameEvent(RzGSPacketCmdID.GS_GAME_STOPPED_EVENT, RzGSPacketCmdID.GS_GAME_STOPPED_WITH_PID_EVENT, sig, pid);
                    }
                }
            }
        }

        private void GameEvent(RzGSPacketCmdID cmd, RzGSPacketCmdID cmdWithPid, GameSignature sig, int pid)
        {
            SendEvent(cmd, SerializeObject2Bytes(typeof(GameSignature), sig));
            GameSignatureWithPid withPid = new GameSignatureWithPid();
            withPid.signature = sig;
            withPid.pid = (uint)pid;
            SendEvent(cmdWithPid, SerializeObject2Bytes(typeof(GameSignatureWithPid), withPid));
        }
        #endregion

        #region wire
        private static byte[] Packet(RzGSPacketType type, RzGSPacketCmdID cmd, byte[] payload)
        {
            byte[] packet = new byte[PKT_HEADER_LENGTH + payload.Length];
            packet[PKT_TYPE_LOC] = (byte)type;
            BitConverter.GetBytes((ushort)cmd).CopyTo(packet, PKT_CMDID_LOC);
            BitConverter.GetBytes((uint)payload.Length).CopyTo(packet, PKT_LENGTH_LOC);
            payload.CopyTo(packet, PKT_DATA_LOC);
            return packet;
        }

        private static void WriteFrame(Connection c, int serviceType, long packetId, byte[] packet)
        {
            byte[] frame = new byte[ClientPipeSocket.FrameHeaderLength + packet.Length];
            BitConverter.GetBytes(serviceType).CopyTo(frame, 0);
            BitConverter.GetBytes(packetId).CopyTo(frame, 4);
            BitConverter.GetBytes(packet.Length).CopyTo(frame, 12);
            packet.CopyTo(frame, ClientPipeSocket.FrameHeaderLength);
            lock (c)
            {
                c.Pipe.Write(frame, 0, frame.Length);
                c.Pipe.Flush();
            }
        }

        /// <summary>
        /// Sends an event packet (packet id 0) to every client
        /// </summary>
        private void SendEvent(RzGSPacketCmdID cmd, byte[] payload)
        {
            Connection[] connections;
            lock (m_lock)
            {
                connections = m_connections.ToArray();
            }
            foreach (Connection c in connections)
            {
                try
                {
                    WriteFrame(c, (int)RzServiceType.RZ_USER_SERVICE, 0, Packet(RzGSPacketType.GS_TYPE_EVENT, cmd, payload));
                }
                catch (Exception)
                {
                    // client gone; its reader cleans up
                }
            }
        }

        private static byte[] Code(GameScannerErrorCode code)
        {
            return BitConverter.GetBytes((int)code);
        }

        private static string Str(byte[] data)
        {
            return Encoding.Unicode.GetString(data);
        }

        private static byte[] Xml<T>(T value)
        {
            return SerializeObject2Bytes(typeof(T), value);
        }

        private static GameInfo GameOf(byte[] data)
        {
            return (GameInfo)DeserializeBytes2Object(typeof(GameInfo), data);
        }

        private static T Load<T>(string file)
        {
            return (T)DeserializeBytes2Object(typeof(T), File.ReadAllBytes(file));
        }

        private static void Save<T>(string file, T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Xml(value));
        }

        /// <summary>
        /// Expands environment variables; Windows separators become this machine's
        /// </summary>
        public static string ExpandPath(string path)
        {
            return Environment.ExpandEnvironmentVariables(path).Replace('\\', Path.DirectorySeparatorChar);
        }
        #endregion
    }
}
