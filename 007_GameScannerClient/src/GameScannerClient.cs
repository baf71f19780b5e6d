using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceProcess;
using System.Timers;
using TimeoutException = System.TimeoutException;

using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;
using Ixtelin.GameScannerCommon;

namespace Ixtelin.GameScannerClient
{
    /// <summary>
    /// Client side of the pipe to the game scanner service. Each public call sends one request
    /// through a handler on m_socket, and event packets from the service are turned into the events
    /// below.
    /// </summary>
    public class GameScannerClient : IxtelinClientBase
    {
        private const int HeartBeatDelay = 1000;
        /// <summary>
        /// Used as the connect timeout. Doubled to 20 seconds, it is also the wait when restarting
        /// the service.
        /// </summary>
        private static int ReconnectTimeout = /* 10 seconds */ 10000;                       
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private AppName clientAppName;
        private string currentUserID;

        #region Asynchronous Notification Events
        public event EventHandler RGSSC_ScanFinishNotification;
        public event EventHandler RGSSC_GameFoundNotification;
        public event EventHandler RGSSC_LocalGameListUpdatedNotification;
        public event EventHandler RGSSC_LocalGameListXMLUpdatedNotification;
        public event EventHandler RGSSC_UserGameListXMLUpdatedNotification;
        public event EventHandler RGSSC_MasterGameListXMLUpdatedNotification;
        public event EventHandler RGSSC_FileDownloadCompleteNotification;
        public event EventHandler RGSSC_UpdateCheckingCompleteNotification;
        /// <summary>
        /// This event is static, unlike the others. A settings packet received by any instance
        /// raises it for every subscriber of every instance.
        /// </summary>
        public static event EventHandler RGSSC_SettingsListUpdateNotification;
        public event EventHandler RGSSC_GetCurrentGameNotification;

        public event GameStatusDelegate     GameStarted;
        public event GameStatusDelegate     GameStopped;
        public event GameStatusExDelegate   LoLStarted;
        public event GameStatusExDelegate   LoLStopped;
        public event GameStatusExDelegate   GameStartedWithPid;
        public event GameStatusExDelegate   GameStoppedWithPid;

        public event ChildStatusDelegate    ChildStarted;
        #endregion

        /// <summary>
        /// Event that will be fired when the GSS service has successfully started
        /// </summary>
        public event EventHandler RGSSC_GSSStarted;

        /// <summary>
        /// Event that will be fired when the GSS service has stopped
        /// </summary>
        public event EventHandler RGSSC_GSSStopped;

        /// <summary>
        /// Event that fires every time we check to see if the service is up
        /// </summary>
        public event EventHandler RGSSC_HeartBeat;

        /// <summary>
        /// constructor
        /// </summary>
        public GameScannerClient() 
            : base (RzServiceType.RZ_USER_SERVICE, PipeName)
        {
            GameScannerClient_Init(AppName.Custom, null);
        }

        public GameScannerClient(AppName appName)
            : base(RzServiceType.RZ_USER_SERVICE, PipeName)
        {
            GameScannerClient_Init(appName, null);
        }

        public GameScannerClient(AppName appName, string userID)
            : base(RzServiceType.RZ_USER_SERVICE, PipeName)
        {
            GameScannerClient_Init(appName, userID);
        }

        /// <summary>
        /// Shared by all constructors. A null or empty userID skips the registration at the end.
        /// </summary>
        private void GameScannerClient_Init(AppName appName, string userID)
        {
            // Setup log4net
            string programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Set before the log4net config file is loaded below, so the value already exists when
            // that file is read.
            log4net.GlobalContext.Properties["LogPath"] = programDataPath;
            clientAppName = appName;
            currentUserID = userID;
            RCB_OnServiceReconnected += new EventHandler<ReconnectEventArgs>(
                this.OnServiceReconnected);

            // The config file is looked up beside the process's main executable, not beside this
            // assembly. ConfigureAndWatch also reloads it when it changes; without the file,
            // log4net is left as it was.
            string assemblyPath = Process.GetCurrentProcess().MainModule.FileName;
            string folder = new FileInfo(assemblyPath).DirectoryName;
            string fileLocation = Path.Combine(folder, "config.log4net");
            if (File.Exists(fileLocation))
            {
                log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(fileLocation));
            }
            // Subscribed before the heartbeat starts, so the pipe is reconnected even on the first
            // transition to Running.
            RGSSC_GSSStarted += new EventHandler(gsService_RGSSC_GSSStarted);
            LogMessage("IxtelinGameScannerServiceClient", "Init GS Client");

            // Connect, and on failure restart the service and try once more. After a second
            // failure, the block only gathers log output. Failures inside it are swallowed, and
            // GSSIsUp ends up false either way.
            if (!Connect(ReconnectTimeout))
            {
                RestartService("Ixtelin Game Scanner Service", 2 * ReconnectTimeout);
                if (!Connect(ReconnectTimeout))
                {
                    LogMessage("RazergameScannerServiceClient", "Could not connect to Game Scanner Service");
                    try
                    {
                        GSSIsRunning();
                        log.Debug(string.Format("User is admin: {0}", IsUserAdministrator()));

                        // ProgramFilesX86 resolves to the plain Program Files folder on 32-bit
                        // Windows, so this lookup works on both kinds of system.
                        string progDataPathx86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                        string path = Path.Combine(new string[] { progDataPathx86, "Ixtelin", "Ixtelin Services", "GSS", "GameScannerService.exe" });
                        if (File.Exists(path))
                        {
                            FileVersionInfo version = FileVersionInfo.GetVersionInfo(path);
                            log.Debug("GSS file version: " + version.FileVersion);
                        }
                        else
                        {
                            log.Debug("GSS executible not found.");
                        }
                    }
                    catch (TimeoutException ve)
                    {
                        log.Warn("Exception collecting diagnostic information", ve);
                    }
                    catch (Exception ge)
                    {
                        log.Warn("Exception collecting diagnostic information", ge);
                    }
                    GSSIsUp = false;
                }
                else
                {
                    GSSIsUp = true;
                }
            }
            else
            {
                GSSIsUp = true;
            }
            
            if (GSSIsUp)
            {
                // fire HeartBeat event
                if (RGSSC_HeartBeat != null)
                {
                    RGSSC_HeartBeat(null, EventArgs.Empty);
                }
            }
            // Seeds the previous status from the connect result. The first heartbeat then raises
            // GSSStarted only if the service came up after a failed connect, and GSSStopped only
            // if it went down after a successful one.
            int val = GSSIsUp == true ? (int)ServiceControllerStatus.Running : (int)ServiceControllerStatus.Stopped;
            prevGSSStatus = (ServiceControllerStatus)val;
            LogMessage("GameScannerClient", string.Format("GSS is up: {0}", GSSIsUp.ToString()));
            
            //
            // GSS heart beat (check every second)
            //
            if (HeartBeatTimer == null)
            {
                // System.Timers.Timer raises Elapsed on thread pool threads. Ticks can therefore
                // run alongside the caller, and alongside each other when one takes longer than a
                // second.
                HeartBeatTimer = new System.Timers.Timer(/* milliseconds */ 1000);
                HeartBeatTimer.AutoReset = true;
                HeartBeatTimer.Enabled = true;
                HeartBeatTimer.Elapsed += new ElapsedEventHandler(HeartBeatTimer_Elapsed);
                HeartBeatTimer.Start();

                if (HeartBeatTimer != null)
                {
                    LogMessage("GameScannerClient", string.Format("Heartbeat is up: {0}", HeartBeatTimer.Interval.ToString()));
                }
            }

            // Registered only after the connection attempt. OnServiceReconnected repeats this when
            // the service has restarted.
            if (!String.IsNullOrEmpty(currentUserID))
            {
                RzGSC_ConfigSetUniqueUserID(clientAppName, currentUserID);
            }
        }

        /// <summary>
        /// The user ID is registered again only when the reconnect involved a service restart. A
        /// plain reconnect does not resend it.
        /// </summary>
        private void OnServiceReconnected(object sender, EventArgs e)
        {
            ReconnectEventArgs recn = (ReconnectEventArgs)e;
            if (recn.ServiceRestarted)
                RzGSC_ConfigSetUniqueUserID(clientAppName, currentUserID);
        }

        //
        // This is called every second to check the GSS service status.  
        // If the GSS service status is NOT running, set the GSSIsUP to false.  
        // Other weise, set the GSSIsUp to true and fire off the GSSStarted event
        // 
        private static volatile bool GSSIsUp = false;
        /// <summary>
        /// GSSIsUp above is static and shared by all instances, so the latest heartbeat from any
        /// instance sets it. prevGSSStatus is per instance, so each instance detects its own
        /// transitions.
        /// </summary>
        private volatile ServiceControllerStatus prevGSSStatus = ServiceControllerStatus.Stopped;
        private System.Timers.Timer HeartBeatTimer = null;
        /// <summary>
        /// Runs once a second. Any state other than Running, and any failure to query the service,
        /// counts as stopped, so a pending start or stop is treated as not running.
        /// </summary>
        private void HeartBeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ServiceControllerStatus status = ServiceControllerStatus.Stopped;

            try
            {
                // get the status of the service
                ServiceController sc = new ServiceController("Ixtelin Game Scanner");
                status = sc.Status;
            }
            catch (Exception se)
            {
                status = ServiceControllerStatus.Stopped;

                LogMessage("HeartBeatTimer_Elapsed", string.Format("Failed to open service Ixtelin Game Scanner: {0}", se.Message));
            }
            
            try
            {
                // send HB event.
                if (status == ServiceControllerStatus.Running)
                {
                    GSSIsUp = true;
                }
                else
                {
                    GSSIsUp = false;
                }
                if (RGSSC_HeartBeat != null)
                {
                    // everyone who cares about GSS status gets this
                    RGSSC_HeartBeat(status, EventArgs.Empty);
                }
                // Check for start / stop transition
                if (status == ServiceControllerStatus.Running && prevGSSStatus != ServiceControllerStatus.Running)
                {
                    LogMessage("HeartBeatTimer_Elapsed", string.Format("GSS Status is : {0}, it was not running, send GSS start event", status));
                    // fire GSSStarted event
                    if (RGSSC_GSSStarted != null)
                    {
                        prevGSSStatus = status;
                        // The handler runs on its own new thread, so a slow reconnect inside it
                        // does not hold up this tick. Its exceptions are logged on that thread,
                        // not rethrown.
                        var eventThread = new ThreadStart(() =>
                        {
                            try
                            {
                                RGSSC_GSSStarted(null, EventArgs.Empty);
                            }
                            catch (Exception ex)
                            {
                                LogMessage("HeartBeatTimer_Elapsed", string.Format("Exception in RGSSC_GSSStarted handler {0}", ex.Message));
                            }
                        });
                        var eventDetachedThread = new Thread(eventThread);
                        eventDetachedThread.Start();
                    }
                }

                if (status != ServiceControllerStatus.Running && prevGSSStatus == ServiceControllerStatus.Running)
                {
                    LogMessage("HeartBeatTimer_Elapsed", string.Format("GSS Status: {0}. it was running. Send GSS stop event", status));
                    // fire GSSStopped event
                    if (RGSSC_GSSStopped != null)
                    {
                        prevGSSStatus = status;
                        // Same detached-thread pattern as the start event, so a slow stop handler
                        // cannot delay the next heartbeat.
                        var eventThread = new ThreadStart(() =>
                        {
                            try
                            {
                                RGSSC_GSSStopped(null, EventArgs.Empty);
                            }
                            catch (Exception ex)
                            {
                                LogMessage("HeartBeatTimer_Elapsed", string.Format("Exception in RGSSC_GSSStopped handler {0}", ex.Message));
                            }
                        });
                        var eventDetachedThread = new Thread(eventThread);
                        eventDetachedThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessage("HeartBeatTimer_Elapsed", string.Format("Failed in events handlers: {0}", ex.Message));
            }
            
            // update status.
            prevGSSStatus = status;
        }

		/// <summary>
		/// config user app name and id in GSS for tracking APP's running status
		/// </summary>
		/// <param name="mglPath">not used in new version</param>
        /// <returns>GameScannerErrorCode.GSSC_NO_ERROR</returns>
		public GameScannerErrorCode RzGSC_Config(string mglPath)
        {
            // The argument is ignored, and the fixed path below is always sent. Error mapping
            // shared by the request methods in this class: a timeout gives GSC_REQUEST_TIMEOUT,
            // and any other failure gives GSC_IPC_IO_ERROR if the service exists, otherwise
            // GSC_IPC_SERVICE_NOT_INSTALLED. GS_UNKNOWN is returned only if the handler itself
            // returned it.
            LogMessage("RzGSC_Config", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_ConfigHandler handler = new RZGSC_ConfigHandler(m_socket);
                // Always use hardcoded path for master list.
                // This avoids accidentally getting Master_EXT list too.
                ret = handler.Execute("%ProgramData%\\Ixtelin\\GameScanner\\MasterGameList.xml");
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_Config", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_Config", ex);
                // GSSIsInstalled queries the service manager at this moment, so the code reflects
                // whether the service existed when the call failed.
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Set the unique application id to the game scanner client instance.
        /// This should be called to specify the current user before calling ModifyUserGameList. This is 
        /// essential for making user game list user-specifc (per appname per user id pair).
        /// </summary>
        /// <param name="appName">the application name  (should match what is specified in NSXMLParser apptag)</param>
        /// <param name="id">the user id</param>
        /// <returns>GameScannerErrorCode.GSSC_NO_ERROR</returns>
        public GameScannerErrorCode RzGSC_ConfigSetUniqueUserID(AppName appName, string id)
        {
            // Also called by the constructor and by OnServiceReconnected, so the registration is
            // repeated after a service restart.
            LogMessage("RzGSC_ConfigSetUniqueUserID", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_ConfigSetUniqueUserHandler handler = new RZGSC_ConfigSetUniqueUserHandler(m_socket);
                ret = handler.Execute(appName, id); 
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_ConfigSetUniqueUserID", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_ConfigSetUniqueUserID", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }

            return ret;
        }

        /// <summary>
        /// Starts the scanning operation for installed entertainment platforms (Steam, Origin, uPlay, EEDev, GOG, Desura).
        /// </summary>
        /// <returns>
        /// <br/>[GameScannerErrorCode.GSSC_NO_ERROR] No error occurred
        /// <br/>[GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_INSTALLED or GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_FOUND or GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_RUNNING] If 
        /// GSS was not installed properly or is not currently running
        /// <br/>[GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_TIMEOUT] 
        /// If communication with the GSS timed out
        /// <br/>[GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_EXCEPTION] 
        /// If an exception has occurred in communicating with the GSS
        /// </returns>
        public GameScannerErrorCode RzGSC_StartScan()
        {
            // Only a status code comes back from this call. The GS_SCAN_FINISH_EVENT case in
            // HandleEvent raises RGSSC_ScanFinishNotification with a signature list.
            LogMessage("RzGSC_StartScan", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_StartScanHandler handler = new RZGSC_StartScanHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_StartScan", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_StartScan", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Deprecated in current version
        /// </summary>
        /// <returns>GameScannerErrorCode.GSSC_ERROR_UNAVAILABLE</returns>
        public GameScannerErrorCode RzGSC_StartExtScan()
        {
            // Answers locally without connecting, whatever state the service is in.
            return GameScannerErrorCode.GSC_NOT_IMPLEMENTED;
        }

        /// <summary>
        /// Stops the scanning operation.
        /// </summary>
        /// <returns>
        /// <br/>[GameScannerErrorCode.GSSC_NO_ERROR] No error occurred
        /// <br/>[GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_INSTALLED or 
        /// GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_FOUND or 
        /// GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_RUNNING] If 
        /// GSS was not installed properly or is not currently running
        /// <br/>[GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_TIMEOUT] 
        /// If communication with the GSS timed out
        /// <br/>[GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_EXCEPTION] 
        /// If an exception has occurred in communicating with the GSS
        /// </returns>
        public GameScannerErrorCode RzGSC_StopScan()
        {
            // Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_StopScan", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_StopScanHandler handler = new RZGSC_StopScanHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_StopScan", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_StopScan", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Deprecated in current version
        /// </summary>
        /// <returns>version String 0.0.0.0</returns>
        public string RzGSC_GetMasterGameListExtVersion()
        {
            // A fixed value, produced without contacting the service.
            return "0.0.0.0";
        }

        /// <summary>
        /// Gets the version of the currently in-use master game list. The local version
        /// will only have changed after a successful RzGSC_Update () update.
        /// </summary>
        /// <returns>
        /// If the version string is a null or an empty string, the GSSC has not been 
        /// properly configured with the mgl
        /// </returns>
        public string RzGSC_GetMasterGameListVersion()
        {
            // Returns null on any failure. string.Empty only seeds the variable; it is always
            // replaced by the handler's result or by null.
            LogMessage("RzGSC_GetMasterGameListVersion", "...");
            string ret = string.Empty;
            try
            {
                EnsureConnected();
                RZGSC_GetMasterGameListVersionHandler handler = new RZGSC_GetMasterGameListVersionHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GetMasterGameListVersion", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GetMasterGameListVersion", ex);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Retrieves the entries installed from scanning.  
        /// This also includes locally added entries from scanning.
        /// </summary>
        /// <returns>List(GameSignature) : The detected list of locally installed games.  
        /// This also includes locally added entries from scanning.
        /// </returns>
        public List<GameSignature> RzGSC_GetLocalGameList()
        {
            // A failure returns null, not an empty list. Callers must check for null to tell "no
            // games" apart from "request failed".
            LogMessage("RzGSC_GetLocalGameList", "...");
            List<GameSignature> ret = new List<GameSignature>();
            try
            {
                EnsureConnected();
                RZGSC_GetLocalGameListHandler handler = new RZGSC_GetLocalGameListHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GetLocalGameList", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GetLocalGameList", ex);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// This function allows the admin user to merge the old user game list 
        /// (/%ProgramData%/Ixtelin/GameScanner/user_game_list.xml) to the new one 
        /// (ProgramData/Ixtelin/GameScanner/UserGameLists/mm/userGameList_0.xml) which 
        /// is user-specific.
        /// The old user game list's data include any user's game list.
        /// This should be called after the call of RzGSC_Config.
        /// </summary>
        /// <param name="oldPath">path of the old user game list</param>
        /// <param name="deleteAfterMerge">whether or not deleting the old list after merging</param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_EXCEPTION
        /// </returns>
        public GameScannerErrorCode RzGSC_UtilMergeUGL(string oldPath, bool deleteAfterMerge)
        {
            // oldPath and deleteAfterMerge are passed to the service unchanged. Any merging or
            // deleting happens on the service side.
            LogMessage("RzGSC_MergeUGL", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_UtilMergeUGLHandler handler = new RZGSC_UtilMergeUGLHandler(m_socket);
                ret = handler.Execute(oldPath, deleteAfterMerge);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GetLocalGameList", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GetLocalGameList", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;

        }

        /// <summary>
        /// This function allows the admin user to merge the old game scanner list
        /// (%ProgramData%\Razer\GameScanner\local_game_list.xml) to the new one 
        /// (%ProgramData%\Razer\GameScanner\local_game_list_0.xml) which is machine-specific.
        /// The old game scanner list's data include any machine's game list.
        /// This should be called after the call of RzGSC_Config.
        /// </summary>
        /// <param name="oldPath">path of the old game scanner list</param>
        /// <param name="deleteAfterMerge">whether or not deleting the old list after merging</param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_EXCEPTION
        /// </returns>
        public GameScannerErrorCode RzGSC_UtilMergeGSL(string oldPath, bool deleteAfterMerge)
        {
            // Same shape as RzGSC_UtilMergeUGL, applied to the local game scanner list. Errors are
            // mapped as in RzGSC_Config.
            LogMessage("RzGSC_MergeGSL", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_UtilMergeGSLHandler handler = new RZGSC_UtilMergeGSLHandler(m_socket);
                ret = handler.Execute(oldPath, deleteAfterMerge);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_UtilMergeGSL", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_UtilMergeGSL", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;

        }

        /// <summary>
        /// Retrieves the current local user game list.
        /// </summary>
        /// <returns>List(GameSignature): List of games that user has chosen to manually add</returns>
        public List<GameSignature> RzGSC_GetUserGameList()
        {
            // Null on failure, as with RzGSC_GetLocalGameList.
            LogMessage("RzGSC_GetUserGameList", "...");
            List<GameSignature> ret = new List<GameSignature>();
            try
            {
                EnsureConnected();
                RZGSC_GetUserGameListHandler handler = new RZGSC_GetUserGameListHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GetUserGameList", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GetUserGameList", ex);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Adds an entry to the current local user game list.
        /// </summary>
        /// <param name="signature">GameSignature to add</param>
        /// <returns> return GSSC_NO_ERROR if the system successfully modify the user game list or return
        /// one of the error state that indicate what is wrong<,br>
        public GameScannerErrorCode RzGSC_AddGame2UserGameList(GameSignature signature)
        {
            // This side keeps no copy of the user game list, so a success code only reflects the
            // service's reply.
            LogMessage("RzGSC_AddGame2UserGameList", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_AddGame2UserGameListHandler handler = new RZGSC_AddGame2UserGameListHandler(m_socket);
                ret = handler.Execute(signature);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_AddGame2UserGameList", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_AddGame2UserGameList", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Adds a steam url shortcut to the current user game list.
        /// </summary>
        /// <param name="urlFilePath">The full path of the steam url file</param>
        /// <returns> return GSSC_NO_ERROR if the system successfully modify the user game list or return
        /// one of the error state that indicate what is wrong<,br>
        public GameScannerErrorCode AddSteamUrlToUserGameList(string urlFilePath)
        {
            // urlFilePath is forwarded as given. Whether the file exists is not checked here.
            LogMessage("AddSteamUrlToUserGameList", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_AddSteamUrlToUserGameListHandler handler = new RZGSC_AddSteamUrlToUserGameListHandler(m_socket);
                ret = handler.Execute(urlFilePath);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in AddSteamUrlToUserGameList", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in AddSteamUrlToUserGameList", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }
        
        /// <summary>
        /// Adds a detected game to the current local game list.
        /// </summary>
        /// <param name="exePath">
        /// The full path of the EXE file to scan signature
        /// </param>
        /// <returns> return GSSC_NO_ERROR if the system successfully modify the user game list or return
        /// one of the error state that indicate what is wrong<,br>
        public GameScannerErrorCode RzGSC_AddDetectedGame(string exePath)
        {
            // exePath is forwarded as given. Whether the file exists is not checked here.
            LogMessage("RzGSC_AddDetectedGame", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_AddDetectedGameHandler handler = new RZGSC_AddDetectedGameHandler(m_socket);
                ret = handler.Execute(exePath);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_AddDetectedGame", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_AddDetectedGame", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Attempts to remove an installed game from the current local game list.  
        /// This action will not have any effect once RzGSC_Scan() is initiated.
        /// </summary>
        /// <param name="signature">GameSignature to remove</param>
        /// <returns> return GSSC_NO_ERROR if the system successfully modify the user game list or return
        /// one of the error state that indicate what is wrong<,br>
        public GameScannerErrorCode RzGSC_RemoveGameInLocalGamelist(GameSignature signature)
        {
            // Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_RemoveGameInLocalGameList", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_RemoveGameInLocalGameListHandler handler = new RZGSC_RemoveGameInLocalGameListHandler(m_socket);
                ret = handler.Execute(signature);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_RemoveGameInLocalGamelist", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_RemoveGameInLocalGamelist", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Attempts to remove an installed game from the current local user game list.  
        /// This action will not have any effect once RzGSC_Scan() is initiated.
        /// </summary>
        /// <param name="signature">GameSignature to remove</param>
        /// <returns> return GSSC_NO_ERROR if the system successfully modify the user game list or return
        /// one of the error state that indicate what is wrong<,br>
        public GameScannerErrorCode RzGSC_RemoveGameInUserGameList(GameSignature signature)
        {
            // Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_RemoveGameInUserGameList", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_RemoveGameInUserGameListHandler handler = new RZGSC_RemoveGameInUserGameListHandler(m_socket);
                ret = handler.Execute(signature);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_RemoveGameInUserGameList", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_RemoveGameInUserGameList", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// clear the user game list and retore to default.  
        /// This action will not have any effect once RzGSC_Scan() is initiated.
        /// </summary>
        /// <returns> return GSSC_NO_ERROR if the system successfully restore the user game list or return
        /// one of the error state that indicate what is wrong<,br>
        public GameScannerErrorCode RzGSC_ClearUserGameList()
        {
            // The reset happens on the service side. Nothing local changes here.
            LogMessage("RzGSC_ClearUserGameList", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_ClearUserGameListHandler handler = new RZGSC_ClearUserGameListHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_ClearUserGameList", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_ClearUserGameList", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Retrieves the filename of the gamelist.
        /// </summary>
        /// <param name="type">
        /// glType: type of what gamelist for operation (GLTYPE_MASTER, GLTYPE_USER, GLTYPE_LOCAL, GLTYPE_MASTER_EXT)
        /// </param>
        /// <param name="fullPath">
        /// fullPath: whether the filename will include the full path
        /// </param>
        /// <returns>
        /// @return string : The returned filename of the requested game list 
        /// </returns>
        public string GetXmlFilename(GameListType type, bool fullPath)
        {
            // Returns null on a timeout or any other failure, unlike RzGSC_UtilGetXMLFilename,
            // which returns an empty string for the same arguments.
            LogMessage("GetXmlFilename", "...");
            try
            {
                EnsureConnected();
                RZGSC_GetXmlFilenameHandler handler = new RZGSC_GetXmlFilenameHandler(m_socket);
                return handler.Execute(type, fullPath);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in GetXmlFilename", tex);
                return null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in GetXmlFilename", ex);
                return null;
            }
        }

        /// <summary>
        /// Clears the information for the game list obtained via scanning,
        /// as well as RzGSC_AddGameFile().  This will NOT
        /// delete the game list file, only clear the game list that's in memory.
        /// </summary>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_EXCEPTION
        /// </returns>
        public GameScannerErrorCode RzGSC_ClearLocalGameList()
        {
            // Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_ClearLocalGameList", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_ClearLocalGameListHandler handler = new RZGSC_ClearLocalGameListHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_ClearLocalGameList", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_ClearLocalGameList", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Disables scheduled periodic updates.  Will prevent automatic notification
        /// to client app against the updated game signature library.
        /// </summary>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_EXCEPTION
        /// </returns>
        public GameScannerErrorCode RzGSC_DisableUpdate()
        {
            // Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_DisableUpdate", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_DisableUpdateHandler handler = new RZGSC_DisableUpdateHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_DisableUpdate", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_DisableUpdate", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Enables scheduled periodic updates.  If set to enabled, this will check
        /// for updates from master server in every updateFrequency (in minutes).
        /// The DLL's GAME_LIST_UPDATED event fires when game signatures are updated.
        /// </summary>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_EXCEPTION
        /// </returns>
        public GameScannerErrorCode RzGSC_EnableUpdate(int updateFrequency)
        {
            // updateFrequency is forwarded unchecked. Zero or negative values are left to the
            // service.
            LogMessage("RzGSC_EnableUpdate", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_EnableUpdateHandler handler = new RZGSC_EnableUpdateHandler(m_socket);
                ret = handler.Execute(updateFrequency);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_EnableUpdate", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_EnableUpdate", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Gets the alias for the user game.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return string : If the requested game is found in the user local game list, the current 
        /// alias (if any) will be returned. Otherwise, an empty string will be returned.
        /// </returns>
        public string RzGSC_GET_Alias(GameInfo gameInfo)
        {
            // Null on failure. This is distinct from the empty string described for a game that
            // has no alias.
            LogMessage("RzGSC_GET_Alias", "...");
            string ret = string.Empty;
            try
            {
                EnsureConnected();
                RZGSC_GET_AliasHandler handler = new RZGSC_GET_AliasHandler(m_socket);
                ret = handler.Execute(gameInfo);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_Alias", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_Alias", ex);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Gets a boolean state whether the specified game supports favorite.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return (enum) GameAttributeState: 
        /// <br/>A 32-bit unsigned integer (of 0, 1, or 2), field can be accessed using the GameAttributeState enumeration.
        /// <p class="code">
        /// enum GameAttributeState { GAS_NO, GAS_YES, GAS_UNKNOWN };
        /// </p>
        /// </returns>
        public GameAttributeState RzGSC_GET_FavoriteState(GameInfo gameInfo)
        {
            // NOT_FOUND doubles as the failure value, so a communication error looks the same as
            // an unknown game.
            LogMessage("RzGSC_GET_FavoriteState", "...");
            GameAttributeState ret = GameAttributeState.NOT_FOUND;
            try
            {
                EnsureConnected();
                RZGSC_GET_FavoriteStateHandler handler = new RZGSC_GET_FavoriteStateHandler(m_socket);
                ret = handler.Execute(gameInfo);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_FavoriteState", tex);
                ret = GameAttributeState.NOT_FOUND;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_FavoriteState", ex);
                ret = GameAttributeState.NOT_FOUND;
            }
            return ret;
        }

        /// <summary>
        /// Determines if a guid or game id belongs to a current Game Scanner game.
        /// </summary>
        /// <param name="guid">
        /// guid: the guid to determine.
        /// </param>
        /// <param name="gameID">
        /// gameID: the game id to determine.
        /// </param>
        /// <returns>
        /// @return (struct) GameExtendedInfo:
        /// <br/>For locally detected GameSignature objects, return a packet containing game extended information.
        /// For Game Scanner-initiated games, this returns GameExtendedInfo where App = AN_INVALID, Game = 0.<br/>
        /// 
        /// Please see Utility.h, the %GameExtended (type GameExtendedInfo) struct.
        /// </returns>
        public GameExtendedInfo RzGSC_GET_GetGameExtInfo(Guid guid, string gameID)
        {
            // The new GameExtendedInfo is only a placeholder. The result is either the handler's
            // or null on failure.
            LogMessage("RzGSC_GET_GetGameExtInfo", "...");
            GameExtendedInfo ret = new GameExtendedInfo();
            try
            {
                EnsureConnected();
                RZGSC_GET_GetGameExtInfoHandler handler = new RZGSC_GET_GetGameExtInfoHandler(m_socket);
                ret = handler.Execute(guid, gameID);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_GetGameExtInfo", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_GetGameExtInfo", ex);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Gets a boolean state whether the specified game supports hidden.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return (enum) GameAttributeState: 
        /// <br/>A 32-bit unsigned integer (of 0, 1, or 2), field can be accessed using the GameAttributeState enumeration.
        /// <p class="code">
        /// enum GameAttributeState { GAS_NO, GAS_YES, GAS_UNKNOWN };
        /// </p>
        /// <br/>
        /// Please see Utility.h, enumeration type GameAttributeState.
        /// </returns>
        public GameAttributeState RzGSC_GET_HiddenState(GameInfo gameInfo)
        {
            // Same failure value as RzGSC_GET_FavoriteState: NOT_FOUND.
            LogMessage("RzGSC_GET_HiddenState", "...");
            GameAttributeState ret = GameAttributeState.NOT_FOUND;
            try
            {
                EnsureConnected();
                RZGSC_GET_HiddenStateHandler handler = new RZGSC_GET_HiddenStateHandler(m_socket);
                ret = handler.Execute(gameInfo);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_HiddenState", tex);
                ret = GameAttributeState.NOT_FOUND;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_HiddenState", ex);
                ret = GameAttributeState.NOT_FOUND;
            }
            return ret;
        }

        /// <summary>
        /// Gets a boolean state whether the specified game supports hardware boost.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return (enum) GameAttributeState: 
        /// <br/>A 32-bit unsigned integer (of 0, 1, or 2), field can be accessed using the GameAttributeState enumeration.
        /// <p class="code">
        /// enum GameAttributeState { GAS_NO, GAS_YES, GAS_UNKNOWN };
        /// </p>
        /// <br/>
        /// Please see Utility.h, enumeration type GameAttributeState.
        /// <br/>
        /// </returns>
        public GameAttributeState RzGSC_GET_HWBoostState(GameInfo gameInfo)
        {
            // NOT_FOUND on failure, including when the service is not installed.
            LogMessage("RzGSC_GET_HWBoostState", "...");
            GameAttributeState ret = GameAttributeState.NOT_FOUND;
            try
            {
                EnsureConnected();

                RZGSC_GET_HWBoostStateHandler handler = new RZGSC_GET_HWBoostStateHandler(m_socket);
                ret = handler.Execute(gameInfo);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_HWBoostState", tex);
                ret = GameAttributeState.NOT_FOUND;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_HWBoostState", ex);
                ret = GameAttributeState.NOT_FOUND;
            }
            return ret;
        }

        /// <summary>
        /// Gets the server-recorded last interaction time.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return (DateTime) dateTime: The last interaction times in server (UTC)
        /// </returns>
        public DateTime RzGSC_GET_InteractTime(GameInfo gameInfo)
        {
            // DateTime.MinValue marks failure.
            LogMessage("RzGSC_GET_InteractTime", "...");
            DateTime ret = DateTime.MinValue;
            try
            {
                EnsureConnected();
                RZGSC_GET_InteractTimeHandler handler = new RZGSC_GET_InteractTimeHandler(m_socket);
                ret = handler.Execute(gameInfo);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_InteractTime", tex);
                ret = DateTime.MinValue;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_InteractTime", ex);
                ret = DateTime.MinValue;
            }
            return ret;
        }

        /// <summary>
        /// Gets the game that was last what played
        /// </summary>
        /// <returns>
        /// @return (struct) GameLastPlayedInfo:
        /// <br/>%GameLastPlayedInfo struct containing game's DisplayName, GameID, Guid, and LastPlayedDate.
        /// <br/>
        /// <b>Note</b> GameLastPlayedInfo was previously know as GameProductivityInfo.<br/>
        /// </returns>
        public GameLastPlayedInfo RzGSC_GET_LastPlayedGame()
        {
            // Null on failure, even though the variable starts as a new instance.
            LogMessage("RzGSC_GET_LastPlayedGame", "...");
            GameLastPlayedInfo ret = new GameLastPlayedInfo();
            try
            {
                EnsureConnected();
                RZGSC_GET_LastPlayedGameHandler handler = new RZGSC_GET_LastPlayedGameHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_LastPlayedGame", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_LastPlayedGame", ex);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Gets a boolean state whether the specified game should show overlay
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return (enum) GameAttributeState: 
        /// <br/>A 32-bit unsigned integer (of 0, 1, or 2), field can be accessed using the GameAttributeState enumeration.
        /// <p class="code">
        /// enum GameAttributeState { GAS_NO, GAS_YES, GAS_UNKNOWN };
        /// </p>
        /// <br/>
        /// Please see Utility.h, enumeration type GameAttributeState.
        /// <br/>
        /// </returns>
        public GameAttributeState RzGSC_GET_OverlayState(GameInfo gameInfo)
        {
            // NOT_FOUND on failure.
            LogMessage("RzGSC_GET_OverlayState", "...");
            GameAttributeState ret = GameAttributeState.NOT_FOUND;
            try
            {
                EnsureConnected();
                RZGSC_GET_OverlayStateHandler handler = new RZGSC_GET_OverlayStateHandler(m_socket);
                ret = handler.Execute(gameInfo);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_OverlayState", tex);
                ret = GameAttributeState.NOT_FOUND;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_OverlayState", ex);                
                ret = GameAttributeState.NOT_FOUND;
            }
            return ret;
        }

        /// <summary>
        /// Gets the server-recorded total mintues of game time 
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// int: The user-set total playing time for a game's total playing time, in minutes.
        /// </returns>
        public int RzGSC_GET_TotalPlayedTime(GameInfo gameInfo)
        {
            // int.MinValue marks failure, so zero stays a valid total of minutes.
            LogMessage("RzGSC_GET_TotalPlayedTime", "...");
            int ret = int.MinValue;
            try
            {
                EnsureConnected();
                RZGSC_GET_UserTotalPlayedTimeHandler handler = new RZGSC_GET_UserTotalPlayedTimeHandler(m_socket);
                ret = handler.Execute(gameInfo);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_TotalPlayedTime", tex);
                ret = int.MinValue;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_TotalPlayedTime", ex);
                ret = int.MinValue;
            }
            return ret;
        }

        /// <summary>
        /// Gets the most recent user-recorded interaction time.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return (DateTime) dateTime: The user last interaction times in UTC
        /// </returns>
        public DateTime RzGSC_GET_UserLastInteractTime(GameInfo gameInfo)
        {
            // DateTime.MinValue marks failure.
            LogMessage("RzGSC_GET_UserLastInteractTime", "...");
            DateTime ret = DateTime.MinValue;
            try
            {
                EnsureConnected();
                RZGSC_GET_UserLastInteractTimeHandler handler = new RZGSC_GET_UserLastInteractTimeHandler(m_socket);
                ret = handler.Execute(gameInfo);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_UserLastInteractTime", tex);
                ret = DateTime.MinValue;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_UserLastInteractTime", ex);
                ret = DateTime.MinValue;
            }
            //returns DateTime UTC
            return ret;
        }

        /// <summary>
        /// Gets the alias for the user game.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return string : If the requested game is found in the user local game list, the current 
        /// setting will be returned. Otherwise, and empty string will be returned.
        /// </returns>
        public string RzGSC_GET_UserLaunchParameters(GameInfo gameInfo)
        {
            // Null on failure, while a game without parameters gives an empty string.
            // RzGSC_LaunchGame treats both as absent.
            LogMessage("RzGSC_GET_UserLaunchParameters", "...");
            string ret;
            try
            {
                EnsureConnected();
                RZGSC_GET_UserLaunchParametersHandler handler = new RZGSC_GET_UserLaunchParametersHandler(m_socket);
                ret = handler.Execute(gameInfo);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_UserLaunchParameters", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_UserLaunchParameters", ex);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Gets the working directory for the user game
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <returns>
        /// @return string : If the requested game is found in the user local game list, the current 
        /// setting will be returned. Otherwise, and empty string will be returned.
        /// </returns>
        public string RzGSC_GET_WorkingDirectory(GameInfo gameInfo)
        {
            // Null on failure. An empty string means no directory is set for the game.
            LogMessage("RzGSC_GET_WorkingDirectory", "...");
            string ret;
            try
            {
                EnsureConnected();
                RZGSC_GET_WorkingDirectoryHandler handler = new RZGSC_GET_WorkingDirectoryHandler(m_socket);
                ret = handler.Execute(gameInfo);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GET_WorkingDirectory", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GET_WorkingDirectory", ex);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Return current game singature for a requested guid.
        /// </summary>
        /// <param name="entryGuid">
        /// guid: The guid for the game.
        /// </param>
        /// <returns>
        /// <br/>GameSignature: If GSS is up and the guid is valid, returns GameSignature game singature of the game. On unknown error, error or disconecntion, or the guid is valid, returns null.
        /// </returns>
        public GameSignature RzGSC_GetGameSignature(Guid entryGuid)
        {
            // Null on failure. RzGSC_LaunchGame(Guid) relies on this to return false when the
            // lookup fails.
            LogMessage("RzGSC_GetGameSignature", "...");
            GameSignature ret;
            try
            {
                EnsureConnected();
                RZGSC_GetGameSignatureHandler handler = new RZGSC_GetGameSignatureHandler(m_socket);
                ret = handler.Execute(entryGuid);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GetGameSignature", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GetGameSignature", ex);
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Return current game singature for a requested game id.
        /// </summary>
        /// <param name="gameID">
        /// game id: The game id for the game.
        /// </param>
        /// <returns>
        /// <br/>GameSignature: If GSS is up and the game id is valid, returns GameSignature game singature of the game. On unknown error, error or disconecntion, or the game id is valid, returns null.
        /// </returns>
        public GameSignature RzGSC_GetGameSignature(string gameID)
        {
            // Same handler type as the Guid overload, called through its string overload of
            // Execute. Null on failure.
            LogMessage("RzGSC_GetGameSignature", "...");
            GameSignature ret;
            try
            {
                EnsureConnected();
                RZGSC_GetGameSignatureHandler handler = new RZGSC_GetGameSignatureHandler(m_socket);
                ret = handler.Execute(gameID);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GetGameSignature", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GetGameSignature", ex);
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Loads a given local game list XML file to memory.
        /// </summary>
        /// <param name="fileName">
        /// full path to local game list file
        /// </param>
        /// <returns>
        /// List(GameSignature): The resultant List(GameSignature) list from the loaded game list file.
        /// </returns>
        public List<GameSignature> RzGSC_LoadLocalGameList(string fileName)
        {
            // Null on failure.
            LogMessage("RzGSC_LoadLocalGameList", "...");
            List<GameSignature> ret;
            try
            {
                EnsureConnected();
                RZGSC_LoadLocalGameListHandler handler = new RZGSC_LoadLocalGameListHandler(m_socket);
                ret = handler.Execute(fileName);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_LoadLocalGameList", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_LoadLocalGameList", ex);
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Saves the current local game list in a given XML file
        /// </summary>
        /// <param name="fileName">
        /// fileName: full path to local game list file
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR_SERVICE_NOT_RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_ERROR_COMMUNICATION_EXCEPTION
        /// </returns>
        public GameScannerErrorCode RzGSC_SaveLocalGameList(string fileName)
        {
            // Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_SaveLocalGameList", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SaveLocalGameListHandler handler = new RZGSC_SaveLocalGameListHandler(m_socket);
                ret = handler.Execute(fileName);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SaveLocalGameList", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SaveLocalGameList", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }

            return ret;
        }

        /// <summary>
        /// Sets an alias for a specific game.  If set, this supercedes the normal display name
        /// of a game, which can be obtained from game signature.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id used to set alias
        /// </param>
        /// <param name="alias">
        /// alias: The alias string to set for the game, for display name of that game
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_Alias(GameInfo gameInfo, string alias)
        {
            // alias is forwarded unchanged. How a null or empty value is treated is up to the
            // service.
            LogMessage("RzGSC_SET_Alias", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_AliasHandler handler = new RZGSC_SET_AliasHandler(m_socket);
                ret = handler.Execute(gameInfo, alias);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_Alias", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_Alias", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Sets a game as a favorite
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id used to set favorite state
        /// </param>
        /// <param name="newState">
        /// newState: true if the game will be added to the favorite list, false otherwise.
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_FavoriteState(GameInfo gameInfo, bool newState)
        {
            // Sends one flag. Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_SET_FavoriteState", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_FavoriteStateHandler handler = new RZGSC_SET_FavoriteStateHandler(m_socket);
                ret = handler.Execute(gameInfo, newState);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_FavoriteState", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_FavoriteState", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Sets a game as hidden
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id used to set hidden state
        /// </param>
        /// <param name="newState">
        /// newState: true if the game will be hidden, false otherwise.
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_HiddenState(GameInfo gameInfo, bool newState)
        {
            // Sends one flag. Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_SET_HiddenState", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_HiddenStateHandler handler = new RZGSC_SET_HiddenStateHandler(m_socket);
                ret = handler.Execute(gameInfo, newState);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_HiddenState", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_HiddenState", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Sets the status for hardware boost for the specified game.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id can be used to find game
        /// </param>
        /// <param name="newState">
        /// newState: true to enable hardware boost, false otherwise.
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_HWBoostState(GameInfo gameInfo, bool newState)
        {
            // Sends one flag. Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_SET_HWBoostState", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_HWBoostStateHandler handler = new RZGSC_SET_HWBoostStateHandler(m_socket);
                ret = handler.Execute(gameInfo, newState);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_HWBoostState", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_HWBoostState", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Sets the server-recorded last interaction time
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id used to set interact time
        /// </param>
        /// <param name="dateTime">
        /// dateTime: The datetime to set for the game (Should normally be the current time) in UTC
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_InteractTime(GameInfo gameInfo, DateTime dateTime)
        {
            // dateTime is sent as given. Its Kind is not converted to UTC here, so callers must
            // pass a UTC value themselves.
            LogMessage("RzGSC_SET_InteractTime", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_InteractTimeHandler handler = new RZGSC_SET_InteractTimeHandler(m_socket);
                ret = handler.Execute(gameInfo, dateTime);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_InteractTime", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_InteractTime", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Sets information for the last game played. This is normally set by GSS when the game
        /// first launches.  
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id for record in 'last played game'
        /// </param>
        /// <param name="dateTime">
        /// dateTime: The last played time.
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_LastPlayedGame(GameInfo gameInfo, DateTime dateTime)
        {
            // dateTime is sent as given, with no conversion of its Kind.
            LogMessage("RzGSC_SET_LastPlayedGame", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_LastPlayedGameHandler handler = new RZGSC_SET_LastPlayedGameHandler(m_socket);
                ret = handler.Execute(gameInfo, dateTime);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_LastPlayedGame", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_LastPlayedGame", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Sets a status whether the overlay notification in game will be displayed 
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id used to set overlay state
        /// </param>
        /// <param name="newState">
        /// newState: true if the overlay notification will be shown, false otherwise.
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_OverlayState(GameInfo gameInfo, bool newState)
        {
            // Sends one flag. Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_SET_OverlayState", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_OverlayStateHandler handler = new RZGSC_SET_OverlayStateHandler(m_socket);
                ret = handler.Execute(gameInfo, newState);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_OverlayState", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_OverlayState", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }

            return ret;
        }

        /// <summary>
        /// Sets the most recent user-recorded interaction time.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id used to set interact time
        /// </param>
        /// <param name="dateTime">
        /// dateTime: The datetime to set for the game (Should normally be the current time)
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_UserLastInteractTime(GameInfo gameInfo, DateTime dateTime)
        {
            // dateTime is sent as given, with no conversion of its Kind.
            LogMessage("RzGSC_SET_UserLastInteractTime", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_UserLastInteractTimeHandler handler = new RZGSC_SET_UserLastInteractTimeHandler(m_socket);
                ret = handler.Execute(gameInfo, dateTime);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_UserLastInteractTime", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_UserLastInteractTime", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Sets the launch parameters for a specific game.  If set, this supercedes the 
        /// default parameters from the game signature if any. An error may be returned if the specified 
        /// parameter is invalid or if the GSS is unable to write to the user game list file.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id for game to set launch  parameter
        /// </param>
        /// <param name="newLaunchParams">
        /// newState: the launch paramter stirng to set.
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_UserLaunchParameters(GameInfo gameInfo, string newLaunchParams)
        {
            // newLaunchParams is forwarded unchanged. It is what RzGSC_LaunchGame later prefers
            // over the signature's own parameters.
            LogMessage("RzGSC_SET_UserLaunchParameters", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_UserLaunchParametersHandler handler = new RZGSC_SET_UserLaunchParametersHandler(m_socket);
                ret = handler.Execute(gameInfo, newLaunchParams);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_UserLaunchParameters", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_UserLaunchParameters", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Set the user-confirmed total playing time.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id for game
        /// </param>
        /// <param name="minutes">
        /// newState: the total playing time to set for the specified game, in minutes
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_UserTotalPlayedTime(GameInfo gameInfo, int minutes)
        {
            // minutes is forwarded unchecked. Negative values are left to the service.
            LogMessage("RzGSC_SET_UserTotalPlayedTime", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_UserTotalPlayedTimeHandler handler = new RZGSC_SET_UserTotalPlayedTimeHandler(m_socket);
                ret = handler.Execute(gameInfo, minutes);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_UserTotalPlayedTime", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_UserTotalPlayedTime", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }

            return ret;
        }

        /// <summary>
        /// Sets the working directory for the user game.  If set, this supercedes the 
        /// default parameters from the game signature if any. An error may be returned if the specified 
        /// parameter is invalid or if the GSS is unable to write to the user game list file.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id for game to set working directory
        /// </param>
        /// <param name="workingDirectory">
        /// workingDirectory: new working directory to set
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SET_WorkingDirectory(GameInfo gameInfo, string workingDirectory)
        {
            // workingDirectory is forwarded unchecked. Errors are mapped as in RzGSC_Config.
            LogMessage("RzGSC_SET_WorkingDirectory", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SET_WorkingDirectoryHandler handler = new RZGSC_SET_WorkingDirectoryHandler(m_socket);
                ret = handler.Execute(gameInfo, workingDirectory);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SET_WorkingDirectory", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SET_WorkingDirectory", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Clear all game attributes for all games.
        /// </summary>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_SETTINGS_ClearGameSettings()
        {
            // Affects every game at once, not just one.
            LogMessage("RzGSC_SETTINGS_ClearGameSettings", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SETTINGS_ClearGameSettingsHandler handler = new RZGSC_SETTINGS_ClearGameSettingsHandler(m_socket);
                ret = handler.Execute();

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SETTINGS_ClearGameSettings", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SETTINGS_ClearGameSettings", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }

        /// <summary>
        /// Gets the user's GameSettings object.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id used in finding the game in asking for its game setting
        /// </param>
        /// <returns>
        /// GameSettings: Returns an object containing user-specified game settings (doesn't include 
        ///  information collected by scanning, such as launch command line, install paths, etc)(except HW Boost and Min Spec Settings).  
        /// </returns>
        public GameSettings RzGSC_SETTINGS_GetGameSettings(GameInfo gameInfo)
        {
            // Null on failure.
            LogMessage("RzGSC_SETTINGS_GetGameSettings", "...");
            GameSettings ret;
            try
            {
                EnsureConnected();
                RZGSC_SETTINGS_GetGameSettingsHandler handler = new RZGSC_SETTINGS_GetGameSettingsHandler(m_socket);
                ret = handler.Execute(gameInfo);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SETTINGS_GetGameSettings", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SETTINGS_GetGameSettings", ex);
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Removes the game setting information for a particular game.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id for game to remove setting
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// <br/>GameScannerErrorCode.GSSC_WARNING_GAMESETTINGS_WAS_COMPLETELY_REMOVED
        /// <br/>GameScannerErrorCode.GSSC_WARNING_GAMESETTINGS_HW_BOOST_AND_MIN_SPEC_SETTING_REMAIN
        /// </returns>
        public GameScannerErrorCode RzGSC_SETTINGS_RemoveGameSettings(GameInfo gameInfo)
        {
            // Errors are mapped as in RzGSC_Config. Either warning code from the service comes
            // back unchanged.
            LogMessage("RzGSC_SETTINGS_RemoveGameSettings", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_SETTINGS_RemoveGameSettingsHandler handler = new RZGSC_SETTINGS_RemoveGameSettingsHandler(m_socket);
                ret = handler.Execute(gameInfo);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_SETTINGS_RemoveGameSettings", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_SETTINGS_RemoveGameSettings", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }

            return ret;
        }

        /// <summary>
        /// Updates the launch parameter, alias, and overlay state for a specific game.  
        /// If set, any of the three parameters supercedes the default ones. Additionally, 
        /// the default launch path provided by the game signature will now be retrieved from the user game list. 
        /// An error may be returned if any of the specified parameters is invalid or GSS is unable to write to the
        /// user game list file. GSSC_NO_ERROR is returned only if all parameters are successfully updated.
        /// </summary>
        /// <param name="gameInfo">
        /// gameInfo: The class containing the guid or game id for game to update paramters.
        /// </param>
        /// <param name="newAlias">
        /// newAlias: new alias to update for the game
        /// </param>
        /// <param name="newLaunchParams">
        /// newLaunchParams: new launch parameter to update for the game
        /// </param>
        /// <param name="newOverlayState">
        /// newOverlayState: new overlay state to update for the game
        /// </param>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// <br/>GameScannerErrorCode.GSSC_WARNING_INVALID_USER_PATHNAME
        /// <br/>GameScannerErrorCode.GSSC_WARNING_SINGASIGN_ERROR_UPADATE
        /// </returns>
        public GameScannerErrorCode RzGSC_UPDATE_GameParameters(GameInfo gameInfo,
               string newAlias, string newLaunchParams, bool newOverlayState)
        {
            // All three values travel in one request.
            LogMessage("RzGSC_UPDATE_GameParameters", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_UPDATE_GameParametersHandler handler = new RZGSC_UPDATE_GameParametersHandler(m_socket);
                ret = handler.Execute(gameInfo, newAlias, newLaunchParams, newOverlayState);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_UPDATE_GameParameters", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_UPDATE_GameParameters", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }


        /// <summary>
        /// Returns a full expanded path for the given input string.
        /// </summary>
        /// <param name="originalPath">
        ///  orginalPath: a path with environment variable to expand
        /// </param>
        /// <returns>
        /// string: returns a full expaned string if can be expand, empty if it can't be expanded
        /// </returns>
        public string RzGSC_UtilGetExpandedPath(string originalPath)
        {
            // Null on failure, while the empty string in the description means the path could not
            // be expanded.
            LogMessage("RzGSC_UtilGetExpandedPath", "...");
            string ret = string.Empty;
            try
            {
                EnsureConnected();
                RZGSC_UtilGetExpandedPathHandler handler = new RZGSC_UtilGetExpandedPathHandler(m_socket);
                ret = handler.Execute(originalPath);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_UtilGetExpandedPath", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_UtilGetExpandedPath", ex);
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Gets a boolean state whether the specified game supports overlay.
        /// Mostly for entertainment platform game.
        /// </summary>
        /// <param name="entryGuid">
        /// entryGuid: The guid for the game
        /// </param>
        /// <param name="gameID">
        /// gameID: The game id for the game
        /// </param>
        /// <returns>
        /// @return (enum) GameAttributeOption: 
        /// <br/>A 32-bit unsigned integer (of 0, 1, or 2), field can be accessed using the GameAttributeOption enumeration.
        /// <p class="code">
        /// enum GameAttributeOption { GAS_NO, GAS_YES, GAS_DEFAULTVALUE };
        /// </p>
        /// 
        /// <br/>
        /// Please see Utility.h, enumeration type GameAttributeOption.
        /// </returns>
        public GameAttributeOption RzGSC_UtilGetOverlaySupportOption(Guid entryGuid, string gameID)
        {
            // NOT_FOUND on failure.
            LogMessage("RzGSC_UtilGetOverlaySupportOption", "...");
            GameAttributeOption ret = GameAttributeOption.NOT_FOUND;
            try
            {
                EnsureConnected();
                RZGSC_UtilGetOverlaySupportOptionHandler handler = new RZGSC_UtilGetOverlaySupportOptionHandler(m_socket);
                ret = handler.Execute(entryGuid, gameID);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_UtilGetOverlaySupportOption", tex);
                ret = GameAttributeOption.NOT_FOUND;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_UtilGetOverlaySupportOption", ex);
                ret = GameAttributeOption.NOT_FOUND;
            }
            return ret;
        }

        /// <summary>
        /// Gets the version of the current game scanner client
        /// </summary>
        /// <returns>
        /// string: "W.X.Y.Z" where W is major build version, X is minor build version,
        /// Y is the revision maide identifier, and Z is the volatile build identifier
        /// </returns>
        public string RzGSC_UtilGetVersion()
        {
            // Null on failure, whereas RzGSC_UtilGetServiceVersion returns an empty string.
            // Callers of both must check for each.
            LogMessage("RzGSC_UtilGetVersion", "...");
            string ret = string.Empty;
            try
            {
                EnsureConnected();
                RZGSC_UtilGetVersionHandler handler = new RZGSC_UtilGetVersionHandler(m_socket);
                ret = handler.Execute();

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_UtilGetVersion", tex);
                ret = null;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_UtilGetVersion", ex);
                ret = null;
            }

            return ret;

        }

        /// <summary>
        /// Gets the version of the current game scanner service
        /// </summary>
        /// <returns>
        /// string: "W.X.Y.Z" where W is major build version, X is minor build version,
        /// Y is the revision maide identifier, and Z is the volatile build identifier
        /// </returns>
        public string RzGSC_UtilGetServiceVersion()
        {
            // Empty string on failure, not null.
            LogMessage("RzGSC_UtilGetServiceVersion", "...");
            string ret = string.Empty;
            try
            {
                EnsureConnected();
                RZGSC_UtilGetServiceVersionHandler handler = new RZGSC_UtilGetServiceVersionHandler(m_socket);
                ret = handler.Execute();

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_UtilGetServiceVersion", tex);
                ret = string.Empty;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_UtilGetServiceVersion", ex);
                ret = string.Empty;
            }

            return ret;

        }

        /// <summary>
        /// Retrieves the filename of the gamelist type for a given type. 
        /// </summary>
        /// <param name="glType">type of what gamelist for operation (UL, ML, LL, MPL...)</param>
        /// <param name="fullPath">whether the filename will include the full path</param>
        /// <returns></returns>
        public string RzGSC_UtilGetXMLFilename(GameListType glType, bool fullPath)
        {
            // Empty string on failure, unlike GetXmlFilename, which returns null.
            LogMessage("RzGSC_UtilGetXMLFilename", "...");
            string ret = string.Empty;
            try
            {
                EnsureConnected();
                RZGSC_UtilGetXMLFilenameHandler handler = new RZGSC_UtilGetXMLFilenameHandler(m_socket);
                ret = handler.Execute(glType, fullPath);

            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_UtilGetXMLFilename", tex);
                ret = string.Empty;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_UtilGetXMLFilename", ex);
                ret = string.Empty;
            }

            return ret;

        }

        /// <summary>
        /// Retrieves the folder of the gamelist type for a given type. 
        /// </summary>
        /// <param name="glType">type of what gamelist for operation (UL, ML, LL, MPL...)</param>
        /// <returns></returns>
        public string RzGSC_UtilGetXMLFolder(GameListType glType)
        {
            // Empty string on failure.
            LogMessage("RzGSC_UtilGetXMLFolder", "...");
            string ret = string.Empty;
            try
            {
                EnsureConnected();
                RZGSC_UtilGetXMLFolderHandler handler = new RZGSC_UtilGetXMLFolderHandler(m_socket);
                ret = handler.Execute(glType);
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_UtilGetXMLFolder", tex);
                ret = string.Empty;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_UtilGetXMLFolder", ex);
                ret = string.Empty;
            }

            return ret;
        }

        /// <summary>
        /// Launches game the entry GUID.
        /// </summary>
        /// <param name="gs">Game signature to be launch.</param>
        /// <returns>
        /// true: launch successfully.
        /// false: failed to launch.
        /// </returns>
        public bool RzGSC_LaunchGame(GameSignature gs)
        {
            if (gs == null)
            {
                LogMessage("RzGSC_LaunchGame", string.Format("GameSignature parameter is null"));
                return false;
            }
            Boolean ret = false;
            
            string launchParam = string.Empty;
            GameInfo gi = new GameInfo();
            gi.INFO_DisplayName = gs.DisplayName;
            gi.INFO_EntryGUID = gs.EntryGUID;
            gi.INFO_GameID = gs.GameID;
            gi.INFO_LaunchExe = gs.LaunchExe;

            LogMessage("RzGSC_LaunchGame", string.Format("launch {0} : {1}", gs.EntryGUID, gs.DisplayName));

            // For launch arguments, the user's saved parameters win, then the signature's own. A
            // failed lookup returns null and falls through to the signature's parameters.
            string uparam = RzGSC_GET_UserLaunchParameters(gi);
            if (!string.IsNullOrEmpty(uparam))
            {
                launchParam = uparam;
            }
            else if (!string.IsNullOrEmpty(gs.LaunchParams))
            {
                launchParam = gs.LaunchParams;
            }

            // The launch route is the first match of: helper, then URL, then executable. A
            // signature with a helper never falls back to URL or executable, even when none of the
            // helper paths exists.
            if (!string.IsNullOrEmpty(gs.LaunchHelper))
            {
                // LaunchHelper holds '|'-separated candidate paths, and the first one that exists
                // as a file is used. Example: "a.exe|b.exe" with only b.exe present launches
                // b.exe.
                char[] splitSequences = { '|' };
                string[] wList = gs.LaunchHelper.Split(splitSequences);
                string lHelper = string.Empty;
                foreach (string whelper in wList)
                {
                    if (File.Exists(whelper))
                    {
                        lHelper = whelper;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(lHelper))
                {
                    LogMessage("RzGSC_LaunchGame", string.Format("launch (helper) {0} : {1}", lHelper, launchParam));
                    ret = LaunchProcess(lHelper, launchParam);
                }
            }
            else if (!string.IsNullOrEmpty(gs.LaunchUrl))
            {
                LogMessage("RzGSC_LaunchGame", string.Format("launch (url) {0} : {1}", gs.LaunchUrl, launchParam));
                try
                {
                    // Shell execution lets the system's handler for the URL's scheme start it.
                    Process.Start(new ProcessStartInfo(gs.LaunchUrl, launchParam) { UseShellExecute = true });
                    ret = true;
                }
                catch (Exception e)
                {
                    LogMessage("RzGSC_LaunchGame", string.Format("Failed to launch {0} | Reason: {1}", gs.LaunchUrl, e.ToString()));
                    ret = false;
                }
            }
            else if (!string.IsNullOrEmpty(gs.LaunchExe) && File.Exists(gs.LaunchExe))
            {
                LogMessage("RzGSC_LaunchGame", string.Format("launch (exe) {0} : {1}", gs.LaunchExe, launchParam));
                ret = LaunchProcess(gs.LaunchExe, launchParam);
            }
            else
            {
                LogMessage("RzGSC_LaunchGame", string.Format("Failed to launch {0}", gs.DisplayName));
            }
            return ret;
        }

        /// <summary>
        /// Launches game the entry GUID.
        /// </summary>
        /// <param name="guid">GUID of the game</param>
        /// <returns></returns>
        public bool RzGSC_LaunchGame(Guid guid)
        {
            // A failed or unknown lookup gives null, which the overload above turns into false.
            GameSignature gs = RzGSC_GetGameSignature(guid);
            return RzGSC_LaunchGame(gs);
        }

        
        /// <summary>
        /// Launches the file regarless of it's type.
        /// </summary>
        /// <param name="launchPath">The actual file path, can be file, folder, url, etc.</param>
        /// <param name="launchParams">The parameters that it should use when launching the file</param>
        /// <returns>true if successful, else fail</returns>
        private bool LaunchProcess(string launchPath, string launchParams)
        {
            // With UseShellExecute true, WorkingDirectory also tells the shell where to find
            // FileName, so splitting the path this way still launches the full path. Returns false
            // only if Start throws; a process that starts and exits at once still counts as
            // success.
            Process proc = new Process();
            proc.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(launchPath);
            proc.StartInfo.FileName = System.IO.Path.GetFileName(launchPath);
            proc.StartInfo.Arguments = launchParams;
            proc.StartInfo.UseShellExecute = true;

            try
            {
                proc.Start();
            }
            catch (Exception e)
            {
                LogMessage("LaunchProcess", string.Format("Failed to launch {0} | Reason: {1}", launchPath, e.ToString()));
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function checks if the Game Scanner service is installed and running.
        /// </summary>
        /// <returns>
        /// True if the Game Scanner service is both installed and running, otherwise False.
        /// </returns>
        public bool GSSIsRunning()
        {
            try
            {
                // A missing service throws when its status is read, and ends up here as false.
                ServiceController sc = new ServiceController("Ixtelin Game Scanner");
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    log.Info("GSS is running");
                    return true;
                }
                log.Info("GSS is installed, but not running");
            }
            catch (Exception ex) 
            {
                log.Warn("Exception in GSSIsRunning", ex); 
            }
            return false;
        }

        public bool GSSIsInstalled
        {
            get
            {
                // Creating the controller does not contact the service manager; reading Status
                // does, and it throws InvalidOperationException when the service does not exist.
                // Any other failure also reports the service as not installed.
                try
                {
                    ServiceController sc = new ServiceController("Ixtelin Game Scanner");
                    ServiceControllerStatus ret = sc.Status;
                    log.DebugFormat("GSS is installed.  Status: {0}", sc.Status);
                    return true;
                }
                catch (System.InvalidOperationException)
                {
                    //  This error arises due to `service not found`. 
                    log.Debug("GSS not installed");
                    return false;
                }
                catch (Exception ex)
                {
                    log.Error("Exception in GSSIsInstalled", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Function to handle receiving result packets from the server.  The derived client objects implement this.
        /// </summary>
        /// <param name="socket">pipe socket that we can respond to</param>
        /// <param name="packetId">uniqueID of the request we are getting a response for</param>
        /// <param name="data">body of the packet we just recieved</param>
        protected override void OnReceive(ClientPipeSocket socket, long packetId, byte[] data)
        {
            // parse and handle packet
            RzGSPacketType     type     = (RzGSPacketType)data[PKT_TYPE_LOC];
            // Header fields are read at fixed offsets: a type byte, a 16-bit command ID and a
            // 32-bit payload length, via BitConverter in the machine's byte order. Only event
            // packets are handled here; other types are dropped by this method.
            RzGSPacketCmdID    cmdID    = (RzGSPacketCmdID)(BitConverter.ToUInt16(data, PKT_CMDID_LOC));
            UInt32             length   = BitConverter.ToUInt32(data, PKT_LENGTH_LOC);
            byte[]             realData = new byte[0];

            LogMessage("IxtelinGameScannerServiceClient", "OnReceive (global)");

            // process only event packets
            if (type == RzGSPacketType.GS_TYPE_EVENT)
            {
                // realData
                if (length > 0)
                {
                    // The payload is copied from PKT_DATA_LOC, and Array.Copy throws if data is
                    // shorter than the length field claims. A zero length passes an empty array
                    // on.
                    realData = new byte[length];
                    System.Array.Copy(data, PKT_DATA_LOC, realData, 0, length);
                }
                // handle
                HandleEvent(socket, cmdID, length, realData);
            }
        }

        internal void HandleEvent(ClientPipeSocket socket, 
            RzGSPacketCmdID cmdID, UInt32 length, byte[] realData)
        {
            // Command IDs without a case are ignored. Payloads are deserialized before checking
            // for subscribers, so a malformed payload throws even when no one listens.
            switch (cmdID)
            {
                case RzGSPacketCmdID.GS_SCAN_FINISH_EVENT:
                    {
                        LogMessage("HandleEvent", "Scan Finish Event");
                        List<GameSignature> sigsFound = new List<GameSignature>();
                        sigsFound = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_ScanFinishNotification != null)
                        {
                            RGSSC_ScanFinishNotification(sigsFound, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_GAME_FOUND_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Found Event");
                        GameSignature signatureApplied = new GameSignature();
                        signatureApplied = (GameSignature)Common.DeserializeBytes2Object(typeof(GameSignature), realData);
                        if (RGSSC_GameFoundNotification != null)
                        {
                            RGSSC_GameFoundNotification(signatureApplied, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_LGL_UPDATED_EVENT:
                    {
                        LogMessage("HandleEvent", "Local Game List Updated Event");
                        List<GameSignature> signatureLocalList = new List<GameSignature>();
                        signatureLocalList = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_LocalGameListUpdatedNotification != null)
                        {
                            RGSSC_LocalGameListUpdatedNotification(signatureLocalList, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_LGL_XML_UPDATED_EVENT:
                    {
                        LogMessage("HandleEvent", "Local Game List XML Updated Event");
                        List<GameSignature> signatureLocalListAfter = new List<GameSignature>();
                        signatureLocalListAfter = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_LocalGameListXMLUpdatedNotification != null)
                        {
                            RGSSC_LocalGameListXMLUpdatedNotification(signatureLocalListAfter, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_UGL_XML_UPDATED_EVENT:
                    {
                        LogMessage("HandleEvent", "User Game List XML Updated Event");
                        List<GameSignature> signatureUserListAfter = new List<GameSignature>();
                        signatureUserListAfter = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_UserGameListXMLUpdatedNotification != null)
                        {
                            RGSSC_UserGameListXMLUpdatedNotification(signatureUserListAfter, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_MGL_XML_UPDATED_EVENT:
                    {
                        LogMessage("HandleEvent", "Master Game List XML Updated Event");
                        // The payload is a UTF-16 string (Encoding.Unicode).
                        string masterGameListVersion = Encoding.Unicode.GetString(realData);
                        if (RGSSC_MasterGameListXMLUpdatedNotification != null)
                        {
                            RGSSC_MasterGameListXMLUpdatedNotification(masterGameListVersion, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_FILE_DOWNLOAD_COMPLETE_EVENT:
                    {
                        LogMessage("HandleEvent", "File Download Complete Event");
                        // The file name is a UTF-16 string, like the version above.
                        string downloadFileName = Encoding.Unicode.GetString(realData);
                        if (RGSSC_FileDownloadCompleteNotification != null)
                        {
                            RGSSC_FileDownloadCompleteNotification(downloadFileName, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_UPDATE_CHECKING_COMPLETE_EVENT:
                    {
                        LogMessage("HandleEvent", "Update Checking Complete Event");
                        // Needs at least 4 payload bytes. An empty or shorter payload makes
                        // BitConverter throw.
                        int updateResult = BitConverter.ToInt32(realData, 0);
                        if (RGSSC_UpdateCheckingCompleteNotification != null)
                        {
                            RGSSC_UpdateCheckingCompleteNotification(updateResult, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_SETTINGS_LIST_UPDATE_EVENT:
                    {
                        LogMessage("HandleEvent", "Settings List Update Event");
                        GameSettings settingsResult = new GameSettings();
                        settingsResult = (GameSettings)Common.DeserializeBytes2Object(typeof(GameSettings), realData);
                        // Raises the static event, so subscribers on every instance are called.
                        if (RGSSC_SettingsListUpdateNotification != null)
                        {
                            RGSSC_SettingsListUpdateNotification(settingsResult, EventArgs.Empty);
                        }
                    }
                    break;
                case RzGSPacketCmdID.GS_GAME_STARTED_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Started Event");
                        HandleGameStartedEvent(realData);
                    }
                    break;
                case RzGSPacketCmdID.GS_GAME_STOPPED_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Stopped Event");
                        HandleGameStoppedEvent(realData);                       
                    }
                    break;

                case RzGSPacketCmdID.GS_LOL_START_EVENT:
                    {
                        LogMessage("HandleEvent", "League of Legends Started Event");
                        HandleLoLStartedEvent(realData);                       
                    }
                    break;
                case RzGSPacketCmdID.GS_LOL_STOP_EVENT:
                    {
                        LogMessage("HandleEvent", "League of Legends Stopped Event");
                        HandleLoLStoppedEvent(realData);
                    }
                    break;

                case RzGSPacketCmdID.GS_GAME_STARTED_WITH_PID_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Started With Pid Event");
                        HandleGameStartedWithPidEvent(realData);
                    }
                    break;
                case RzGSPacketCmdID.GS_GAME_STOPPED_WITH_PID_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Stopped With Pid Event");
                        HandleGameStoppedWithPidEvent(realData);
                    }
                    break;
                case RzGSPacketCmdID.GS_GAME_CHILD_START_EVENT:
                    {
                        LogMessage("HandleEvent", "child Started Event");
                        HandleChildStartedEvent(realData);
                    }
                    break;
                case RzGSPacketCmdID.GS_GETGAME_FINISH_EVENT:
                    {
                        LogMessage("HandleEvent", "Get Game Finish Event");
                        List<GameSignature> currGameFound = new List<GameSignature>();
                        currGameFound = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_GetCurrentGameNotification != null)
                        {
                            RGSSC_GetCurrentGameNotification(currGameFound, EventArgs.Empty);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Deserialized only when someone has subscribed. The 'as' cast hands handlers a null
        /// signature if the payload is of another type.
        /// </summary>
        private void HandleGameStartedEvent(byte[] data)
        {
            LogMessage("HandleGameStartedEvent", "Game Started Event");
            if (GameStarted != null)
            {
                GameSignature gs = Common.DeserializeBytes2Object(typeof(GameSignature), data) as GameSignature;
                GameStarted(gs);
            }
        }

        private void HandleGameStoppedEvent(byte[] data)
        {
            LogMessage("HandleGameStoppedEvent", "Game Stopped Event");
            if (GameStopped != null)
            {
                GameSignature gs = Common.DeserializeBytes2Object(typeof(GameSignature), data) as GameSignature;
                GameStopped(gs);
            }
        }

        /// <summary>
        /// Same pattern as HandleGameStartedEvent, with a signature that also carries a process ID.
        /// </summary>
        private void HandleLoLStartedEvent(byte[] data)
        {
            LogMessage("HandleGameStartedEvent", "League of Legends Started Event");
            if (LoLStarted != null)
            {
                GameSignatureWithPid gsp = Common.DeserializeBytes2Object(typeof(GameSignatureWithPid), data) as GameSignatureWithPid;
                LoLStarted(gsp);
            }
        }

        private void HandleLoLStoppedEvent(byte[] data)
        {
            LogMessage("HandleLoLStoppedEvent", "League of Legends Stopped Event");
            if (LoLStopped != null)
            {
                GameSignatureWithPid gsp = Common.DeserializeBytes2Object(typeof(GameSignatureWithPid), data) as GameSignatureWithPid;
                LoLStopped(gsp);
            }
        }

        private void HandleGameStartedWithPidEvent(byte[] data)
        {
            LogMessage("HandleGameStartedWithPidEvent", "Game Started With Pid Event");
            if (GameStartedWithPid != null)
            {
                GameSignatureWithPid gsp = Common.DeserializeBytes2Object(typeof(GameSignatureWithPid), data) as GameSignatureWithPid;
                GameStartedWithPid(gsp);
            }
        }

        private void HandleGameStoppedWithPidEvent(byte[] data)
        {
            LogMessage("HandleGameStoppedWithPidEvent", "Game Stopped With Pid Event");
            if (GameStoppedWithPid != null)
            {
                GameSignatureWithPid gsp = Common.DeserializeBytes2Object(typeof(GameSignatureWithPid), data) as GameSignatureWithPid;
                GameStoppedWithPid(gsp);
            }
        }

        private void HandleChildStartedEvent(byte[] data)
        {
            LogMessage("HandleChildStartedEvent", "Child started Event");
            // Unlike the other handlers, a missing subscriber is logged.
            if (ChildStarted == null)
            {
                LogMessage("HandleChildStartedEvent", "ChildStarted is null.");
                return;
            }
            ChildStartPathPid cspp = Common.DeserializeBytes2Object(typeof(ChildStartPathPid), data) as ChildStartPathPid;
            ChildStarted(cspp);
        }

        //  An ugly hack to guarantee that the socket is both allocated and
        //  connected to the underlying Game Scanner process before performing
        //  any action, even if Game Scanner has closed the connection.
        private void EnsureConnected()
        {
            // On failure, logs the service status and rethrows the original exception with its
            // stack trace intact, so callers' TimeoutException catches still match.
            try
            {
                base.EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");
            }
            catch
            {
                //  Log the current service status.
                GSSIsRunning();

                //  Pass error up in layers.
                throw;
            }
                       
        }

        private static void LogMessage(string module, string msg, byte level = 0)
        {
            // Every message goes to the console and, at Debug level, to log4net.
            string sTmp = String.Format("({0}): {1}", module, msg);

            Console.WriteLine("+DEBUG: " + sTmp);
            if (log != null)
            {
                log.Debug(sTmp);
            }
        }

        //
        // Ensure that the named pipe can reconnect on GSS restart.
        //
        private void gsService_RGSSC_GSSStarted(object sender, EventArgs e)
        {
            // Runs on the detached thread started by HeartBeatTimer_Elapsed. Failures are only
            // logged, and the next request retries the connection through EnsureConnected.
            LogMessage("gsService_RGSSC_GSSStarted", "call EnsureConnected");
            try
            {
                EnsureConnected();
            }
            catch (TimeoutException te)
            {
                LogMessage("gsService_RGSSC_GSSStarted", string.Format("Failed in EnsureConnected: {0}", te.Message));
            }
            catch (Exception ge)
            {
                LogMessage("gsService_RGSSC_GSSStarted", string.Format("Failed in EnsureConnected: {0}", ge.Message));
            }
        }

        /// <summary>
        /// Used only for the connection-failure diagnostics. An error counts as not administrator.
        /// </summary>
        private bool IsUserAdministrator()
        {
            bool isAdmin;
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception re)
            {
                log.Warn("Exception in IsUserAdministrator", re);
                isAdmin = false;
            }

            return isAdmin;
        }

        /// <summary>
        /// Gets all running games as list (of GameSignature)
        /// </summary>
        /// <returns>
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION EXCEPTION
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT INSTALLED
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT FOUND
        /// <br/>GameScannerErrorCode.GSSC_ERROR SERVICE NOT RUNNING
        /// <br/>GameScannerErrorCode.GSSC_ERROR COMMUNICATION TIMEOUT
        /// <br/>GameScannerErrorCode.GSSC_NO_ERROR
        /// </returns>
        public GameScannerErrorCode RzGSC_GetCurrentRunningGameListAsync()
        {
            // Only the request status comes back from this call. The GS_GETGAME_FINISH_EVENT case
            // raises RGSSC_GetCurrentGameNotification with a signature list.
            LogMessage("RzGSC_GetCurrentRunningGameListAsync", "...");
            GameScannerErrorCode ret = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                EnsureConnected();
                RZGSC_GetCurrentRunningGameListAsyncHandler handler = new RZGSC_GetCurrentRunningGameListAsyncHandler(m_socket);
                ret = handler.Execute();
            }
            catch (TimeoutException tex)
            {
                log.Error("Exception in RzGSC_GetCurrentRunningGameListAsync", tex);
                ret = GameScannerErrorCode.GSC_REQUEST_TIMEOUT;
            }
            catch (Exception ex)
            {
                log.Error("Exception in RzGSC_GetCurrentRunningGameListAsync", ex);
                ret = GSSIsInstalled ? GameScannerErrorCode.GSC_IPC_IO_ERROR : GameScannerErrorCode.GSC_IPC_SERVICE_NOT_INSTALLED;
            }
            return ret;
        }
    }
}
