using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Threading;
using System.Diagnostics;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;
using Ixtelin.GameScannerClient;
using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.DataTracking.FrontEnd
{
    /// <summary>
    /// Keeps the active game list built from the scanner's local and user lists. Without a scanner
    /// client, Refresh leaves the list empty, Rescan does nothing, and AddGame and DeleteGame
    /// return null or false.
    /// </summary>
    public class GameManager
    {
        private GameScannerClient.GameScannerClient _GameScanner;
        private string _ApplicationDir = "";

        private List<GameItem> _ActiveGamesList = new List<GameItem>();

        /// <summary>
        /// For testing, skip GSS
        /// </summary>
        public static bool SkipGSS = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public GameManager()
        {

        }
        
        /// <summary>
        /// Destructor
        /// </summary>
        ~GameManager()
        {
            
        }

        /// <summary>
        /// Initialize internal structures
        /// </summary>
        internal void Initialize( string appdir )
        {

            // Reset data
            Reset();

            // Save supplied application directory
            _ApplicationDir = appdir;

            // Init GSC
            try
            {

                // When SkipGSS is true, _GameScanner stays null, so every later call takes its
                // no-client path.
                if (!SkipGSS)
                {

                    // Check if there is a process called GameScannerService
                    Process[] gssp = Process.GetProcessesByName("GameScannerService");
                    // The process check only logs. Client creation goes ahead whether or not the
                    // process was found.
                    if (gssp == null || gssp.Count() <= 0)
                    {
                        ZallaRio.WriteLine("FAILED: GSS service process was not found!");
                    }
                    else
                    {
                        ZallaRio.WriteLine("Found GSS service process.");
                    }

                    // GSS Client
                    ZallaRio.WriteLine("Initializing GSS Client...");
                    _GameScanner = new GameScannerClient.GameScannerClient();
                    if (_GameScanner != null)
                    {

                        // First register with GSS our sid
                        string sid = AnalyticsSettings.GetSID();

                        ZallaRio.WriteLine("GSS client initialized.");

                        // add event handler for notification of gss restart
                        _GameScanner.RGSSC_GSSStarted += new EventHandler(GSSStarted);

                        // set our id
                        ZallaRio.WriteLine("Setting GSS id to: " + sid);
                        // The same ID is registered again in GSSStarted each time the scanner
                        // reports a start.
                        GameScannerErrorCode ec = _GameScanner.RzGSC_ConfigSetUniqueUserID(default(AppName), sid);
                        if (ec == GameScannerErrorCode.GS_SUCCESS)
                        {
                            ZallaRio.WriteLine("Succeeded setting of GSS id.");
                        }
                        else
                        {
                            ZallaRio.WriteLine("FAILED: Could not set user ID: " + ec.ToString());
                        }

                    }
                    else
                    {

                        ZallaRio.WriteLine("FAILED: Could not get a GSS client instance");

                    }
                }

                // read game records from XML
                Refresh();

            }
            catch (Exception e)
            {

                // Any exception here is logged and swallowed, including one thrown by Refresh.
                // _GameScanner keeps whatever value it had reached.
                ZallaRio.WriteLine("ERROR: Failed to initialize GSS client. Check that it is running properly. Error: " + e.Message);

            }

        }

        /// <summary>
        /// Called when GSS restarts
        /// </summary>
        private void GSSStarted(object sender, EventArgs e)
        {
            // Exceptions are caught so they do not propagate back into the code raising the event.
            // Unlike Initialize, the result code is not checked.
            try
            {

                // First register with GSS our sid
                string sid = AnalyticsSettings.GetSID();

                ZallaRio.WriteLine("GSS Start detected. Setting GSS id to: " + sid);
                _GameScanner.RzGSC_ConfigSetUniqueUserID(default(AppName), sid);

            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("ERROR: Error in processing GSSStarted: " + ex.Message);
            }
        }

        /// <summary>
        /// Refresh
        /// 
        ///     Populates only the active GamesList
        /// 
        /// </summary>
        public void Refresh()
        {

            // Parse active games
            _ActiveGamesList.Clear();


            // The list was cleared above, so without a client it stays empty.
            if (_GameScanner == null)
            {
                return;
            }


            //get local
            PopulateActiveGameList(_GameScanner.RzGSC_GetLocalGameList(), false);
            //get user
            PopulateActiveGameList(_GameScanner.RzGSC_GetUserGameList(), false);


            // Both lists are appended in order, local first. Nothing merges entries that share an
            // EntryGUID.
            ZallaRio.WriteLine("Total games from GSS: " + _ActiveGamesList.Count.ToString());

            // Apply any overrides
            MatchOverrides();

        }

        /// <summary>
        /// Rescan 
        /// </summary>
        public void Rescan()
        {

            // Re-scan
            if (_GameScanner != null)
            {

                // This blocks the calling thread for at most 5000 ms, in 100 ms sleeps, so at most
                // 50 iterations.
                int timeout = 0;
                int maxscan = 5000; // in milliseconds
                int step = 100; // how long to wait between checks

                // attach event handler for scan finished only
                EventHandler RGSSC_ScanFinishNotification = (s, args) => { timeout = maxscan; };
                // The handler is attached before StartScan so that a finish raised right away is
                // not missed. It sets timeout to maxscan, which ends the loop after the current
                // sleep, within about 100 ms of the notification.
                _GameScanner.RGSSC_ScanFinishNotification += RGSSC_ScanFinishNotification;

                _GameScanner.RzGSC_StartScan();

                // ... then wait for the scan to finish, at most maxscan milliseconds
                while (timeout < maxscan)
                {

                    System.Threading.Thread.Sleep(step);
                    timeout += step;

                }

                // Detaching stops later scans from calling into this finished closure and its
                // captured counter.
                _GameScanner.RGSSC_ScanFinishNotification -= RGSSC_ScanFinishNotification;



            }


        }

        /// <summary>
        /// Reset internal structures
        /// </summary>
        private void Reset()
        {

            _ActiveGamesList.Clear();

        }


        /// <summary>
        /// Parses a GSS signature list to the current GameItem list
        /// </summary>
        private void PopulateActiveGameList(List<Ixtelin.GameScannerCommon.GameSignature> signatures, bool useexisting)
        {
            // A null list adds nothing and leaves existing items untouched.
            if (signatures == null)
            {
                return;
            }
            if (useexisting)
            {
                //create a list of games we will modify
                List<GameItem> activegames = new List<GameItem>();
                // Matches are removed from this copy, so _ActiveGamesList is not modified by those
                // removals.
                activegames.AddRange(_ActiveGamesList);//copy to the new list

                GameItem gi_ae;
                GameItem gi;
                //add all new one and remove gameitems that exists on GSS
                foreach (GameSignature sig in signatures)
                {
                    gi = null;
                    //finding gameitem in our active gameslist
                    foreach (var gi_a in activegames)
                    {
                        // GUIDs are compared as strings ignoring case.
                        if (String.Compare(gi_a.EntryGuid.ToString(), sig.EntryGUID.ToString(), true) == 0)
                        {
                            gi_ae = gi_a;
                            gi = gi_ae;
                            break;
                        }
                    }

                    if (gi != null)
                    {
                        //we found it on gss, meaning we only keep this
                        //remove it from our watch list
                        activegames.Remove(gi);
                        break;
                    }
                    else
                    {
                        //we could not find it on our gamelist
                        //this means it is newly added
                        _ActiveGamesList.Add(new GameItem(sig));
                    }
                }
            }
            else
            {
                // Each signature becomes a new GameItem. Existing items are not checked for
                // duplicates.
                foreach (GameSignature sig in signatures)
                {
                    _ActiveGamesList.Add(new GameItem(sig));
                }
            }

        }

        private void GS_UserGameListXMLUpdatedNotify(object sender, EventArgs e)
        {
        }

        private void GS_MasterGameListXMLUpdatedNotify(object sender, EventArgs e)
        {
        }

        public List<GameItem> ActiveGamesList
        {
            get
            {
                // This returns the live list, not a copy. Refresh clears and refills this same
                // instance.
                return _ActiveGamesList;
            }
        }

        public GameItem AddGame(string path)
        {

            GameSignature sig = new GameSignature();
            // For example, "C:\Games\Foo\foo.exe" gives the display name "foo.exe". A fresh GUID
            // is created on every call.
            sig.DisplayName = System.IO.Path.GetFileName(path);
            sig.LaunchExe = path;
            sig.EntryGUID = Guid.NewGuid();
            sig.DetectingMethod = GameSignature.DetectMethod.MANUAL;
            sig.OverlayEnabled = true;

            ZallaRio.WriteLine("Adding new game: " + path);
            // This happens after the log line, so the add is logged even when no client exists.
            if (_GameScanner == null) return null;
            GameScannerErrorCode ec = _GameScanner.RzGSC_AddGame2UserGameList(sig);
            if (ec == GameScannerErrorCode.GS_SUCCESS)
            {


                ZallaRio.WriteLine("[GSS] Succeeded adding game.");
                List<GameSignature> userlist = _GameScanner.RzGSC_GetUserGameList();
                foreach (GameSignature gsig in userlist)
                {
                    // The returned item wraps the scanner's stored entry rather than sig. It is
                    // the first manual entry whose LaunchExe matches ignoring case, which may be
                    // an earlier entry for the same path.
                    if ((gsig.DetectingMethod == GameSignature.DetectMethod.MANUAL) &&
                        (String.Compare(gsig.LaunchExe, sig.LaunchExe, true) == 0)
                        )
                    {
                        GameItem gi = new GameItem(gsig);
                        _ActiveGamesList.Add(gi);
                        return gi;
                    }
                }
            }
            else
            {
                ZallaRio.WriteLine("[GSS] Failed to add game: " + ec.ToString());
            }

            // Null is also returned when the add succeeded but no matching entry was found.
            return null;
        }

        public bool DeleteGame(GameItem gi)
        {

            if (gi == null)
            {
                return false;
            }

            ZallaRio.WriteLine("Deleteing game: " + gi.DisplayName);

            if (_GameScanner == null) return false;
            // _ActiveGamesList is not changed here. The deletion shows up only after Refresh.
            GameScannerErrorCode _ec = _GameScanner.RzGSC_RemoveGameInUserGameList(gi.Signature);
            
            //if we can't find in the user game list, it means it is in the local game list
            //logs for this have distorted because of not being able to differenciate them in gss
            if (_ec == GameScannerErrorCode.GS_USER_LIST_ITEM_NOT_FOUND)
            {
                // Only a not-found result falls back to the local list. Any other error is
                // returned as is.
                _ec = _GameScanner.RzGSC_RemoveGameInLocalGamelist(gi.Signature);
            }

            if (_ec == GameScannerErrorCode.GS_SUCCESS)
            {

                ZallaRio.WriteLine("[GSS] Succeeded in deleting game.");

                return true;
            }
            else
            {
                ZallaRio.WriteLine("[GSS] Delete game failed: " + _ec.ToString());
            }
            return false;
          }

        public void RemoveGame()
        {
        }
        public void MatchOverrides()
        {
        }


        public void MatchOverrides(List<GameItem> activegames)
        {
        }
    }
}
