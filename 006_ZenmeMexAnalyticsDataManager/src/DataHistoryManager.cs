/*
 * Folds the counters and pixel maps gathered in Data/Cache into per-period history kept under
 * Data/Local, and moves that history between Data/Local, an Offline folder per user code and the
 * user's storage path. MergeDataStats rolls a stats XML's Today, Yesterday, ThisWeek, Month1 to
 * Month6, ThisYear and AllTime sections forward to the call's date and adds the cached counters.
 * MergeMouseMove and MergeHeatMap do the same for binary uint[,] maps, each with a small XML log
 * beside it holding LastUpdate and hour and game totals. When a history file already exists, each
 * merge reads its stored LastUpdate first to pick which periods continue and which restart, and
 * writes the new LastUpdate last. GetStatsFromStorage and CopyFromOffline copy files into
 * Data/Local and then age them to the current UTC date with InitStatsHistory or InitHeatmaps, so a
 * later merge finds stale periods already reset.
 */
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;

namespace PririDex
{
    /// <summary>
    /// The three base folders are relative paths, so they resolve against the process's current
    /// directory; the instance holds no other state, so calls depend on each other only through the
    /// files they leave on disk.
    /// </summary>
    class DataHistoryManager
    {
        /// <summary>
        /// Source of the per-session data each Merge method consumes; the methods here read or copy
        /// files from this tree but never delete them.
        /// </summary>
        private String _cachePath = Path.Combine("Data", "Cache");
        /// <summary>
        /// Root of the merged history; InitLocalStats deletes the whole tree, and
        /// GetStatsFromStorage and CopyFromOffline refill it.
        /// </summary>
        private String _localPath = Path.Combine("Data", "Local");
        /// <summary>
        /// Backup root; maps are kept under a subfolder named by
        /// AnalyticsSettings.GetCurrentUserCode(), so each user code gets its own copy.
        /// </summary>
        private String _offlinePath = Path.Combine("Data", "Offline");

        /// <summary>
        /// Eleven period section names ordered from the shortest span to the longest; the Month1 to
        /// Month6 entries have the same form as the tags the month-shift loops build as "Month"
        /// plus a number.
        /// </summary>
        List<String> periodTags = new List<string> { "Today", "Yesterday",
                                                     "ThisWeek", "Month1",
                                                     "Month2", "Month3",
                                                     "Month4", "Month5",
                                                     "Month6", "ThisYear",
                                                     "AllTime" };

        public DataHistoryManager()
        {
        }

        /// <summary>
        /// Restricts BinaryFormatter to the one type the map files hold: a type name equal to
        /// uint[,]'s full name binds to uint[,], and any other name throws SerializationException,
        /// which the Merge methods catch and replace with a zeroed map of MAPPIXELWIDTH by
        /// MAPPIXELHEIGHT.
        /// </summary>
        private sealed class MapBinder : SerializationBinder
        {
            public override Type BindToType(String assemblyName, String typeName)
            {
                // assemblyName is not checked; only the full type name decides the binding.
                if (typeName == typeof(uint[,]).FullName)
                {
                    return typeof(uint[,]);
                }
                throw new SerializationException("Unexpected type: " + typeName);
            }
        }

        private void createXML(String xmlPath, DateTime dt, String gameName, double totalHours)
        {
            // Builds a new map log only when none exists: LastUpdate and the last-played element
            // both get dt, LastSession gets 0 games, and Today, ThisWeek and AllTime get 1 game
            // each, all four carrying totalHours. An existing file is left untouched, which is why
            // callers delete an unreadable log before calling.
            if (!File.Exists(xmlPath))
            {
                XDocument xmlDoc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes")
                );

                //Application Node -> //Application
                XElement applicationNode = new XElement("Application");

                /*** *Application//ApplicationName* ***/
                XElement appName = new XElement("ApplicationName", gameName);
                applicationNode.Add(appName);
                xmlDoc.Add(applicationNode);

                /*** *Application//LastUpdate* ***/
                //Element for the Application 'Last Updated Time' -> //Application//LastUpdate
                XElement appLastUpdated = xmlDoc.Element("Application");
                // LastUpdate uses the same "yyyy-MM-dd HH:mm:ss" pattern that getLastUpdate hands
                // to ParseExact; changing one without the other makes every later merge of this
                // file fail to read the date.
                XElement xml_LastUpdate = new XElement("LastUpdate", dt.ToString("yyyy-MM-dd HH:mm:ss").ToString());
                appLastUpdated.Add(xml_LastUpdate);

                /*** *Application//LastSession* ***/
                //Subtasks to be Added -> //Application//LastSession//
                XElement lastPlayedTime = new XElement(XmlDefinitions.LASTPLAYED, dt.ToString("yyyy-MM-dd HH:mm:ss").ToString());
                appLastUpdated.Add(lastPlayedTime);

                XElement lastSession = new XElement(XmlDefinitions.LASTSESSION);
                lastSession.SetElementValue(XmlDefinitions.TOTALGAMES, "0");
                // Hours are written with the "G" format under InvariantCulture, so the decimal
                // separator is a dot, which is the form SafeStringToDouble parses back.
                lastSession.SetElementValue(XmlDefinitions.TOTALHOURS, totalHours.ToString("G", CultureInfo.InvariantCulture));
                appLastUpdated.Add(lastSession);

                /*** *Application//Today* ***/
                XElement today = new XElement(XmlDefinitions.TODAY);
                today.SetElementValue(XmlDefinitions.TOTALGAMES, "1");
                today.SetElementValue(XmlDefinitions.TOTALHOURS, totalHours.ToString("G", CultureInfo.InvariantCulture));
                appLastUpdated.Add(today);

                /*** *Application//ThisWeek* ***/
                XElement thisWeek = new XElement(XmlDefinitions.THISWEEK);
                thisWeek.SetElementValue(XmlDefinitions.TOTALGAMES, "1");
                thisWeek.SetElementValue(XmlDefinitions.TOTALHOURS, totalHours.ToString("G", CultureInfo.InvariantCulture));
                appLastUpdated.Add(thisWeek);

                /*** *Application//AllTime* ***/
                XElement allTime = new XElement(XmlDefinitions.ALLTIME);
                allTime.SetElementValue(XmlDefinitions.TOTALGAMES, "1");
                allTime.SetElementValue(XmlDefinitions.TOTALHOURS, totalHours.ToString("G", CultureInfo.InvariantCulture));
                appLastUpdated.Add(allTime);

                /*** *SAVE XML* ***/
                // Now save the file
                XDocumentSafe.SafeSave(xmlDoc, xmlPath);
            }
        }

        /// <summary>
        /// SetElementValue replaces the text of the existing LastUpdate child or creates it when
        /// absent; a null document is ignored, but a non-null one must have an Application root.
        /// </summary>
        private void updateLastUpdate(XDocument xmlDoc, DateTime dt)
        {
            if (xmlDoc == null)
            {
                return;
            }

            var root = xmlDoc.Element("Application");
            root.SetElementValue("LastUpdate", dt.ToString("yyyy-MM-dd HH:mm:ss").ToString());
        }

        /// <summary>
        /// Same rule as updateLastUpdate, for the element named by XmlDefinitions.LASTPLAYED.
        /// </summary>
        private void updateLastPlayed(XDocument xmlDoc, DateTime dt)
        {
            if (xmlDoc == null)
            {
                return;
            }

            var root = xmlDoc.Element("Application");
            root.SetElementValue(XmlDefinitions.LASTPLAYED, dt.ToString("yyyy-MM-dd HH:mm:ss").ToString());
        }

        /// <summary>
        /// Adds totalHours to the first TotalHours element found anywhere in the document,
        /// whichever section it sits in, writes the sum to a TotalHours child placed directly under
        /// Application, and saves straight to xmlPath with XDocument.Save.
        /// </summary>
        private void updateTotalHours(String xmlPath, double totalHours)
        {
            XDocument xmlDoc = XDocument.Load(xmlPath);
            String ttl = xmlDoc.Descendants("TotalHours").First().Value.ToString();
            double val = totalHours + Convert.ToDouble(ttl);

            var root = xmlDoc.Element("Application");
            root.SetElementValue("TotalHours", val.ToString("G", CultureInfo.InvariantCulture));
            xmlDoc.Save(xmlPath);
        }

        /// <summary>
        /// Reads the first LastUpdate element in document order and parses it with the exact
        /// pattern under InvariantCulture. A missing element makes First() throw
        /// InvalidOperationException and a differently formatted value makes ParseExact throw
        /// FormatException; no method here catches either around its call.
        /// </summary>
        private DateTime getLastUpdate(XDocument xmldoc)
        {
            if (xmldoc == null)
                ZallaRio.WriteLine("[GetLastUpdate()] : Cannot Load XML File!");
            var last = xmldoc.Descendants("LastUpdate").First().Value.ToString();
            return DateTime.ParseExact(last, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compares only the week-of-year numbers of dt and of the current UTC time, using the
        /// current culture's calendar, week rule and first day of week; the years are not compared,
        /// and DateTime.UtcNow is used rather than a caller's dtNow. Example: with Sunday as the
        /// first day, a Saturday and the following Monday get different numbers, so the result is
        /// false.
        /// </summary>
        private bool IsCurrentWeek(DateTime dt)
        {
            DateTimeFormatInfo dinfo = DateTimeFormatInfo.CurrentInfo; 
            Calendar cal = dinfo.Calendar;
            
            int weekLastUpdate = cal.GetWeekOfYear(dt, dinfo.CalendarWeekRule, dinfo.FirstDayOfWeek);
            int weekNow = cal.GetWeekOfYear(DateTime.UtcNow, dinfo.CalendarWeekRule, dinfo.FirstDayOfWeek);
            return weekLastUpdate == weekNow;
        }

        /// <summary>
        /// Merges one cached stats XML into the local file of the same name. A missing or
        /// unreadable local file is recreated from the cache with one game and the method returns
        /// early. Otherwise each period section either continues (cache counters and hours added,
        /// one game counted unless isSuspended) or restarts from the cache alone, depending on how
        /// far dtNow is from the stored LastUpdate. All section writes go to the in-memory doc,
        /// which is saved once at the end.
        /// </summary>
        public void MergeDataStats(String cacheFile, String gameName, double totalHours, DateTime dtNow, bool isSuspended = false)
        {
            ZallaRio.WriteLine("MergeStats Started: isSuspended=> " + isSuspended + " totalHours=> " + totalHours);
            // cacheFile names the same file in both trees, so Data/Cache/<stats
            // folder>/<cacheFile> merges into Data/Local/<stats folder>/<cacheFile>.
            String cachePath = Path.Combine(_cachePath, FileDefinitions.STATSFOLDERNAME, cacheFile);
            String localPath = Path.Combine(_localPath, FileDefinitions.STATSFOLDERNAME, cacheFile);

            // Starts as a freshly constructed object so that a missing cache file still gives
            // AddStats and the writer a DeviceStats to work with.
            DeviceStats cacheStats = new DeviceStats();

            if (File.Exists(cachePath))
            {
                // Only the cache's Today section is read; those counters are treated as this
                // session's data for every period below.
                cacheStats = DeviceStats.Load(cachePath, XmlDefinitions.TODAY);
            }

            // First merge for this file: the folder is created if needed, the local file is
            // written straight from the cache with TotalGames 1 and TotalHours totalHours, and the
            // method returns without rolling any period.
            if (!File.Exists(localPath))
            {
                // Create LocalStats from cacheFile
                ZallaRio.WriteLine("Creating dir: " + localPath);
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));

                XMLStatsWriter writer = new XMLStatsWriter();
                cacheStats.Stats.TotalGames = 1;
                cacheStats.Stats.TotalHours = totalHours;
                writer.CreateLocalStatsXML(cacheStats.Stats, localPath, totalHours, dtNow);
                ZallaRio.WriteLine("Updated new file: " + localPath);
                return;
            }

            XDocument doc = null;
            
            try
            {
                doc = XDocumentSafe.Load(localPath);
            }
            catch (Exception ex)
            {
                // A load that throws is folded into the null check below, so a thrown error and a
                // null result take the same recovery path.
                doc = null;    
            }

            if (doc == null)
            {
                // The unreadable file is removed and rebuilt with the same single-session counters
                // as the first-merge path; the history it held is lost.
                File.Delete(localPath);

                ZallaRio.WriteLine("File Corrupted creating new one");

                XMLStatsWriter writer = new XMLStatsWriter();
                cacheStats.Stats.TotalGames = 1;
                cacheStats.Stats.TotalHours = totalHours;
                writer.CreateLocalStatsXML(cacheStats.Stats, localPath, totalHours, dtNow);
                ZallaRio.WriteLine("New file replaced corrupted one: " + localPath);
                return;
            }

            // The stored LastUpdate decides, for each period, whether this session continues it or
            // starts a new one.
            DateTime lastUpdateDate = getLastUpdate(doc);
            // Calendar months between the two dates, ignoring days: November of one year to
            // February of the next gives 1*12 + (2 - 11) = 3, while the last day of a month to the
            // first of the next gives 1.
            int monthDiff1 = (dtNow.Year - lastUpdateDate.Year) * 12 + (dtNow.Month - lastUpdateDate.Month);
            // Only the year numbers are subtracted, so December 31 to January 1 gives 1 and
            // ThisYear restarts.
            int monthDiff10 = dtNow.Year - lastUpdateDate.Year;

            XMLStatsWriter localWriter = new XMLStatsWriter();

            /*** *Update LastSession* ***/
            if (!isSuspended)
            {
                // New session: LastSession is overwritten with the cache counters and this
                // session's hours alone. The increment lands on cacheStats, which the restart
                // branches below reuse with TotalGames set back to 1.
                cacheStats.Stats.TotalGames += 1;
                cacheStats.Stats.TotalHours = totalHours;
                localWriter.updateElements(cacheStats.Stats, doc, XmlDefinitions.LASTSESSION, false);
            }
            else
            {
                // A suspended call continues the saved LastSession: cache counters are added into
                // it and totalHours added to its hours, with no game counted.
                DeviceStats lastSession = DeviceStats.Load(localPath, XmlDefinitions.LASTSESSION);
                AddStats(cacheStats, lastSession);
                lastSession.Stats.TotalHours += totalHours;
                localWriter.updateElements(lastSession.Stats, doc, XmlDefinitions.LASTSESSION, false);
            }
            /*** Last Session END ***/

            DeviceStats todayStats = DeviceStats.Load(localPath, XmlDefinitions.TODAY);
            // todayStats was loaded through the file path, not from doc, so it holds the Today
            // values saved before this merge; those are what move into Yesterday.
            TimeSpan daysBetween = dtNow.Date - lastUpdateDate.Date;

            // A gap of exactly one day copies the old Today into Yesterday, for example LastUpdate
            // on the 4th and dtNow on the 5th; any other nonzero gap, negative ones included,
            // removes Yesterday, and a zero gap leaves it as stored.
            if (daysBetween.Days == 1)
            {
                                      //It was yesterday, so replace
                localWriter.updateElements(todayStats.Stats, doc, XmlDefinitions.YESTERDAY, false); //Replace yesterday
            }
            else if ((dtNow.Date - lastUpdateDate.Date).Days != 0)
            {
                localWriter.updateElements(todayStats.Stats, doc, XmlDefinitions.YESTERDAY, true);
            }

            // Same calendar day: cache counters and hours are added onto the stored Today.
            // Different day: Today restarts from the cache counters alone.
            if (lastUpdateDate.Date.CompareTo(dtNow.Date) == 0)
            {
                AddStats(cacheStats, todayStats); //It should be the cumulative stats from the day.
                todayStats.Stats.TotalHours += totalHours;

                if (!isSuspended)
                {
                    todayStats.Stats.TotalGames += 1;
                }
            }
            else
            {
                // From here todayStats is the same object as cacheStats, as weekStats, month1Stats
                // and yearStats may also become; each is written into doc before the next branch
                // resets TotalHours and TotalGames, so values already written are not affected.
                todayStats = cacheStats;
                todayStats.Stats.TotalHours = totalHours;
                if (!isSuspended)
                {
                    todayStats.Stats.TotalGames = 1;
                }
            }

            localWriter.updateElements(todayStats.Stats, doc, XmlDefinitions.TODAY, false);

            // The week continues when IsCurrentWeek finds LastUpdate in the current week number;
            // otherwise ThisWeek restarts from the cache.
            DeviceStats weekStats = DeviceStats.Load(localPath, XmlDefinitions.THISWEEK);
            if (IsCurrentWeek(lastUpdateDate))
            {
                weekStats.Stats.TotalHours += totalHours;
                AddStats(cacheStats, weekStats);
                if (!isSuspended)
                {
                    weekStats.Stats.TotalGames += 1;
                }
            }
            else
            {
                weekStats = cacheStats;
                weekStats.Stats.TotalHours = totalHours;
                if (!isSuspended)
                {
                    weekStats.Stats.TotalGames = 1;
                }
            }
            localWriter.updateElements(weekStats.Stats, doc, XmlDefinitions.THISWEEK, false);

            // When at least one month has passed, Month1 to Month6 shift up by monthDiff1 slots
            // before Month1 is rewritten below; a zero or negative difference skips the shift.
            if (monthDiff1 > 0)
            {
                // Runs from Month6 down so that a slot filled with an older month is not removed
                // afterwards as an origin. With monthDiff1 = 2: Month6 and Month5 are removed,
                // Month4 goes to Month6, Month3 to Month5, Month2 to Month4 and Month1 to Month3,
                // each origin then removed; counting upward, the step for Month4 would remove the
                // Month2 data just written there.
                for (int i = 6; i >= 1; i--)
                {
                    int j = i + monthDiff1;
                    String orgTag = "Month" + i.ToString();
                    String newTag = "Month" + j.ToString();

                    if (j > 6)
                    {
                        // A month pushed past Month6 has no slot left, so its section is removed.
                        localWriter.updateElements(todayStats.Stats, doc, orgTag, true);
                    }
                    else if (j != i)
                    {
                        // Origin values come from the file on disk, so they are the pre-merge
                        // figures even if an earlier step of this loop already changed that tag in
                        // doc.
                        DeviceStats monthStats = DeviceStats.Load(localPath, orgTag);
                        localWriter.updateElements(monthStats.Stats, doc, newTag, false);
                        localWriter.updateElements(todayStats.Stats, doc, orgTag, true);
                    }
                }
            }

            /*** *Application//Month1* ***/
            DeviceStats month1Stats = DeviceStats.Load(localPath, XmlDefinitions.MONTH1);
            // Month1 continues only within the same calendar month; any nonzero difference,
            // including a negative one, takes the restart branch.
            if (monthDiff1 == 0)
            {
                AddStats(cacheStats, month1Stats);
                month1Stats.Stats.TotalHours += totalHours;
                if (!isSuspended)
                {
                    month1Stats.Stats.TotalGames += 1;
                }
            }
            else
            {
                month1Stats = cacheStats;
                month1Stats.Stats.TotalHours = totalHours;
                if (!isSuspended)
                {
                    month1Stats.Stats.TotalGames = 1;
                }
            }
            localWriter.updateElements(month1Stats.Stats, doc, XmlDefinitions.MONTH1, false);
            /*** Month1 *END* ***/

            /*** *Always Update* ***/
            /*** Year Start ***/
            /*** *Application//Year* ***/
            DeviceStats yearStats = DeviceStats.Load(localPath, XmlDefinitions.THISYEAR);
            // ThisYear continues only when the year numbers match; a LastUpdate in December and a
            // dtNow in January restarts it.
            if (monthDiff10 == 0)
            {
                AddStats(cacheStats, yearStats);
                yearStats.Stats.TotalHours += totalHours;
                if (!isSuspended)
                {
                    yearStats.Stats.TotalGames += 1;
                }
            }
            else
            {
                yearStats = cacheStats;
                yearStats.Stats.TotalHours = totalHours;
                if (!isSuspended)
                {
                    yearStats.Stats.TotalGames = 1;
                }
            }
            localWriter.updateElements(yearStats.Stats, doc, XmlDefinitions.THISYEAR, false);
            /*** Year *END* ***/

            /*** *Application//AllTime* ***/
            DeviceStats allTimeStats = DeviceStats.Load(localPath, XmlDefinitions.ALLTIME);
            // AllTime is never reset: it always receives the cache counters and hours, plus one
            // game unless isSuspended.
            AddStats(cacheStats, allTimeStats);
            allTimeStats.Stats.TotalHours += totalHours;
            if (!isSuspended)
            {
                allTimeStats.Stats.TotalGames += 1;
            }
            localWriter.updateElements(allTimeStats.Stats, doc, XmlDefinitions.ALLTIME, false);
            /*** AllTime *END* ***/
            /*** ALWAYS UPDATE *End* ***/

            localWriter.updateLastPlayed(dtNow, doc);
            // LastPlayed and LastUpdate are stamped with dtNow only after every section was
            // decided from the old LastUpdate; the next merge measures its gaps from this call.
            localWriter.updateLastUpdate(dtNow, doc);
            //Save doc
            XDocumentSafe.SafeSave(doc, localPath);
            ZallaRio.WriteLine("Updated file: " + localPath);
        }

        /// <summary>
        /// Adds the cache's counters into localStats in place; cacheStats itself is not changed.
        /// Button entries are matched by Id, key and DKM entries by Keystring, and each cache entry
        /// adds to the first matching local entry only; a cache entry with no local match is
        /// dropped, not appended. TotalGames and TotalHours are left to the caller.
        /// </summary>
        private void AddStats(DeviceStats cacheStats, DeviceStats localStats)
        {
            for (int i = 0; i < cacheStats.Stats.ButtonList.Count; i++)
            {
                for (int j = 0; j < localStats.Stats.ButtonList.Count; j++)
                {
                    if (localStats.Stats.ButtonList[j].Id == cacheStats.Stats.ButtonList[i].Id)
                    {
                        localStats.Stats.ButtonList[j].Value += cacheStats.Stats.ButtonList[i].Value;
                        // The break stops at the first match, so when an Id appears twice in the
                        // local list only its first entry receives the addition.
                        break;
                    }
                }

            }

            // Same first-match rule as the buttons, keyed on Keystring.
            for (int i = 0; i < cacheStats.Stats.KeyList.Count; i++)
            {
                for (int j = 0; j < localStats.Stats.KeyList.Count; j++)
                {
                    if ((localStats.Stats.KeyList[j].Keystring).Equals(cacheStats.Stats.KeyList[i].Keystring))
                    {
                        localStats.Stats.KeyList[j].Value += cacheStats.Stats.KeyList[i].Value;
                        break;
                    }
                }
            }

            for (int i = 0; i < cacheStats.Stats.DKMList.Count; i++)
            {
                for (int j = 0; j < localStats.Stats.DKMList.Count; j++)
                {
                    if ((localStats.Stats.DKMList[j].Keystring).Equals(cacheStats.Stats.DKMList[i].Keystring))
                    {
                        localStats.Stats.DKMList[j].Value += cacheStats.Stats.DKMList[i].Value;
                        break;
                    }
                }
            }

            // Mouse distances, wheel rotation, KeysDistance and the profile, macro and keymap
            // counts are plain sums with no matching.
            localStats.Stats.MouseDistance.TotalDistanceX += cacheStats.Stats.MouseDistance.TotalDistanceX;
            localStats.Stats.MouseDistance.TotalDistanceY += cacheStats.Stats.MouseDistance.TotalDistanceY;
            localStats.Stats.MouseDistance.WheelRotation += cacheStats.Stats.MouseDistance.WheelRotation;
            localStats.Stats.KeysDistance += cacheStats.Stats.KeysDistance;

            localStats.Stats.Profiles += cacheStats.Stats.Profiles;
            localStats.Stats.Macros += cacheStats.Stats.Macros;
            localStats.Stats.Keymaps += cacheStats.Stats.Keymaps;
        }

        /// <summary>
        /// Returns -1 for a null or empty string. A "0x" prefix selects hex parsing of the rest, so
        /// "0x1A" gives 26; other text is parsed as decimal in the current culture. A failed
        /// TryParse leaves result at 0, so non-empty unparsable text gives 0, and in updateStats an
        /// empty TotalGames becomes 0 after the increment.
        /// </summary>
        static int SafeStringToInt(String str)
        {
            int result = -1;
            if (String.IsNullOrEmpty(str))
            {
                return result;
            }

            if (str.StartsWith("0x"))
            {
                if (Int32.TryParse(str.Replace("0x", ""), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
            }
            else if (Int32.TryParse(str, out result))
            {
                return result;
            }

            return result;
        }

        /// <summary>
        /// Parses with NumberStyles.Number under InvariantCulture, matching the "G" invariant text
        /// written elsewhere. The -1.0 start value does not survive a failed parse, because
        /// TryParse sets result to 0, so null or unparsable text reads as 0 and the update starts
        /// from totalHours alone.
        /// </summary>
        static double SafeStringToDouble(String str)
        {
            double result = -1.0;
            Double.TryParse(str, NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out result);
            return result;
        }


        /// <summary>
        /// Updates only the hour and game totals in a map's XML log; the caller merges the map
        /// files separately. isToday and isCurrentWeek, worked out by the caller from the stored
        /// LastUpdate, choose between continuing and restarting Today and ThisWeek, and AllTime
        /// always accumulates. Sections are fetched with Element, so LastSession, Today, ThisWeek
        /// and AllTime must exist under Application, as createXML provides.
        /// </summary>
        private void updateStats(XDocument doc, double totalHours, bool isCurrentWeek, bool isToday, bool isSuspended)
        {
            if (doc == null)
            {
                return;
            }

            var root = doc.Element("Application");

            /*** *LastSession* ***/
            XElement lastSessionStats = root.Element(XmlDefinitions.LASTSESSION);
            // Not suspended: LastSession becomes this session alone with 1 game. Suspended: hours
            // are added and the game count stays as stored.
            if (!isSuspended)
            {
                lastSessionStats.SetElementValue(XmlDefinitions.TOTALHOURS, totalHours.ToString("G", CultureInfo.InvariantCulture));
                lastSessionStats.SetElementValue(XmlDefinitions.TOTALGAMES, "1");
            }
            else
            {
                XElement ttrHrs = lastSessionStats.Element(XmlDefinitions.TOTALHOURS);
                double totalH = SafeStringToDouble(ttrHrs.Value) + (double)totalHours;
                lastSessionStats.SetElementValue(XmlDefinitions.TOTALHOURS, totalH.ToString("G", CultureInfo.InvariantCulture));
            }
            /*** LastSession *END* ***/

            /*** *Today* ***/
            XElement todayStats = root.Element(XmlDefinitions.TODAY);
            // A different stored day restarts Today with this session's hours and "1" game, the
            // game set even for a suspended call; on the same day hours add and games add 1 unless
            // suspended. Example: stored "2.5" and "3", totalHours 1, same day, not suspended,
            // gives "3.5" and "4".
            if (!isToday)
            {
                todayStats.SetElementValue(XmlDefinitions.TOTALHOURS, totalHours.ToString("G", CultureInfo.InvariantCulture));
                todayStats.SetElementValue(XmlDefinitions.TOTALGAMES, "1");
            }
            else
            {
                XElement ttrHrs = todayStats.Element(XmlDefinitions.TOTALHOURS);
                double totalH = SafeStringToDouble(ttrHrs.Value) + (double)totalHours;
                todayStats.SetElementValue(XmlDefinitions.TOTALHOURS, totalH.ToString("G", CultureInfo.InvariantCulture));

                if (!isSuspended)
                {
                    XElement ttrGms = todayStats.Element(XmlDefinitions.TOTALGAMES);
                    todayStats.SetElementValue(XmlDefinitions.TOTALGAMES, ((SafeStringToInt(ttrGms.Value)) + 1).ToString());
                }
            }
            /*** Today *END* ***/

            /*** *ThisWeek* ***/
            XElement thisWeekStats = root.Element(XmlDefinitions.THISWEEK);
            // ThisWeek follows the same continue-or-restart rule as Today, keyed on isCurrentWeek.
            if (!isCurrentWeek)
            {
                thisWeekStats.SetElementValue(XmlDefinitions.TOTALGAMES, "1");
                thisWeekStats.SetElementValue(XmlDefinitions.TOTALHOURS, totalHours.ToString("G", CultureInfo.InvariantCulture));
            }
            else
            {
                XElement ttrHrs = thisWeekStats.Element(XmlDefinitions.TOTALHOURS);
                thisWeekStats.SetElementValue(XmlDefinitions.TOTALHOURS, (SafeStringToDouble(ttrHrs.Value) + (double)totalHours).ToString("G", CultureInfo.InvariantCulture));

                if (!isSuspended)
                {
                    XElement ttrGms = thisWeekStats.Element(XmlDefinitions.TOTALGAMES);
                    thisWeekStats.SetElementValue(XmlDefinitions.TOTALGAMES, ((SafeStringToInt(ttrGms.Value)) + 1).ToString());
                }
            }
            /*** ThisWeek *END* ***/

            /*** *AllTime* ***/
            XElement allTimeStats = root.Element(XmlDefinitions.ALLTIME);
            // AllTime has no restart: hours always add, and games add 1 unless suspended.
            XElement ttrHrsAll = allTimeStats.Element(XmlDefinitions.TOTALHOURS);
            allTimeStats.SetElementValue(XmlDefinitions.TOTALHOURS, (SafeStringToDouble(ttrHrsAll.Value) + (double)totalHours).ToString("G", CultureInfo.InvariantCulture));
            if (!isSuspended)
            {
                XElement ttrGmsAll = allTimeStats.Element(XmlDefinitions.TOTALGAMES);
                allTimeStats.SetElementValue(XmlDefinitions.TOTALGAMES, ((SafeStringToInt(ttrGmsAll.Value)) + 1).ToString());
            }
            /*** AllTime *END* ***/
        }

        /// <summary>
        /// Updates the map's XML log first, creating it when missing or unreadable, which also
        /// yields isToday and isCurrentWeek from the stored LastUpdate. It then loads the cache map
        /// and the all-time, today, week and, when suspended, last-session maps, deleting each
        /// local file once read, merges cache cells into them, and writes them back. Today and week
        /// maps are loaded only when their period continues and otherwise start zeroed, which is
        /// how those periods reset. The result is the daily flag, which this method never changes
        /// from true.
        /// </summary>
        public bool MergeMouseMove(String cacheFile, String gameName, double totalHours, DateTime dtNow, bool isSuspended = false)
        {
            bool daily = true;

            uint[,] cacheMap = null;
            uint[,] todayMap = null;
            uint[,] weekMap = null;
            uint[,] lastSessionMap = null;
            uint[,] allTimeMap = null;

            // The cache map is <cacheFile>.dat under the cache's mouse maps folder; the local
            // files share that base name with a period suffix, and the XML log sits beside them as
            // <cacheFile>.xml.
            String cachePath = Path.Combine(_cachePath, FileDefinitions.MOUSEMAPSFOLDERNAME, cacheFile + ".dat");
            String todayPath = Path.Combine(_localPath, FileDefinitions.MOUSEMAPSFOLDERNAME, cacheFile + "_today.dat");
            String weekPath = Path.Combine(_localPath, FileDefinitions.MOUSEMAPSFOLDERNAME, cacheFile + "_week.dat");
            String lastSessionPath = Path.Combine(_localPath, FileDefinitions.MOUSEMAPSFOLDERNAME, cacheFile + "_lastsession.dat");
            String allTimePath = Path.Combine(_localPath, FileDefinitions.MOUSEMAPSFOLDERNAME, cacheFile + "_allTime.dat");

            bool isCurrentWeek = false;
            bool isToday = false;

            // Creates the local folder on first use; CreateDirectory does nothing when the folder
            // already exists.
            if (!File.Exists(todayPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(todayPath));
            }

            String logPath = Path.Combine(_localPath, FileDefinitions.MOUSEMAPSFOLDERNAME, cacheFile + ".xml");
            // A new log leaves isToday and isCurrentWeek false, so the today and week maps below
            // start zeroed.
            if (!File.Exists(logPath))
            {
                createXML(logPath, dtNow, gameName, totalHours);
            }
            else
            {
                XDocument doc = null;
                try
                {
                    doc = XDocumentSafe.Load(logPath);
                }
                catch (Exception ex)
                {
                    doc = null;
                }

                // An unreadable log is replaced by a fresh one, which likewise leaves both flags
                // false and drops its earlier totals.
                if (doc == null)
                {
                    File.Delete(logPath);
                    createXML(logPath, dtNow, gameName, totalHours);
                }
                else
                {
                    // Both flags must be taken from the stored LastUpdate before updateLastUpdate
                    // overwrites it with dtNow.
                    DateTime lastUpdateDate = getLastUpdate(doc);
                    isCurrentWeek = IsCurrentWeek(lastUpdateDate);
                    if (lastUpdateDate.Date.CompareTo(dtNow.Date) == 0)
                    {
                        isToday = true;
                    }

                    updateLastUpdate(doc, dtNow);
                    updateLastPlayed(doc, dtNow);
                    updateStats(doc, totalHours, isCurrentWeek, isToday, isSuspended);
                    XDocumentSafe.SafeSave(doc, logPath);
                }
            }

            //http://msdn.microsoft.com/en-us/library/72hyey7b%28v=vs.110%29.aspx
            BinaryFormatter formatter = new BinaryFormatter();
            // With MapBinder set, Deserialize can only produce uint[,]; a file naming any other
            // type throws SerializationException and the catch blocks substitute a zeroed map.
            formatter.Binder = new MapBinder();
            FileStream fsIn;

            // Only SerializationException is caught; a missing cache file makes the FileStream
            // constructor throw FileNotFoundException, which leaves the method after the XML log
            // has already been saved.
            try
            {
                using (fsIn = new FileStream(cachePath, FileMode.Open))
                    cacheMap = (uint[,])formatter.Deserialize(fsIn);
                fsIn.Close();
            }
            catch (System.Runtime.Serialization.SerializationException x)
            {
                ZallaRio.WriteLine("Serialization Exception: " + cachePath);
                cacheMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
            }

            // The all-time map is carried forward whenever its file exists, since AllTime never
            // resets.
            if (File.Exists(allTimePath))
            {
                try
                {
                    using (fsIn = new FileStream(allTimePath, FileMode.Open))
                        allTimeMap = (uint[,])formatter.Deserialize(fsIn);
                    fsIn.Close();
                }
                catch (System.Runtime.Serialization.SerializationException x)
                {
                    ZallaRio.WriteLine("Serialization Exception: " + allTimePath);
                    allTimeMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                }
            }
            else
            {
                allTimeMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
            }

            // Each local map file is deleted once it is in memory and rewritten from the merged
            // array at the end; File.Delete does nothing when the file does not exist.
            File.Delete(allTimePath);

            // The stored today map is reused only when LastUpdate was the same day; otherwise the
            // new day starts from zeros.
            if (File.Exists(todayPath) && isToday != false)
            {
                try
                {
                    using (fsIn = new FileStream(todayPath, FileMode.Open))
                        todayMap = (uint[,])formatter.Deserialize(fsIn);
                    fsIn.Close();
                }
                catch (System.Runtime.Serialization.SerializationException x)
                {
                    ZallaRio.WriteLine("Serialization Exception: " + todayPath);
                    todayMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                }
            }
            else
            {
                todayMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
            }
            File.Delete(todayPath);

            // Same rule for the week map, keyed on isCurrentWeek.
            if (File.Exists(weekPath) && isCurrentWeek != false)
            {
                try
                {
                    using (fsIn = new FileStream(weekPath, FileMode.Open))
                        weekMap = (uint[,])formatter.Deserialize(fsIn);
                    fsIn.Close();
                }
                catch (System.Runtime.Serialization.SerializationException x)
                {
                    ZallaRio.WriteLine("Serialization Exception: " + weekPath);
                    weekMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                }
            }
            else
            {
                weekMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
            }
            File.Delete(weekPath);

            // Not suspended: the last-session file becomes a byte copy of the cache file and
            // lastSessionMap stays null, which is why every later use of it is guarded by
            // isSuspended.
            if (!isSuspended)
            {
                if (File.Exists(lastSessionPath))
                {
                    File.Delete(lastSessionPath);
                }
                File.Copy(cachePath, lastSessionPath, true);
            }
            else
            {
                // Suspended: the saved last-session map is loaded, or zeroed if missing or
                // unreadable, and the cache is added to it, so the session keeps accumulating
                // across calls.
                if (File.Exists(lastSessionPath))
                {
                    try
                    {
                        using (fsIn = new FileStream(lastSessionPath, FileMode.Open))
                            lastSessionMap = (uint[,])formatter.Deserialize(fsIn);
                        fsIn.Close();
                    }
                    catch (System.Runtime.Serialization.SerializationException x)
                    {
                        ZallaRio.WriteLine("Serialization Exception: " + lastSessionPath);
                        lastSessionMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                    }
                }
                else
                {
                    lastSessionMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                }
                File.Delete(lastSessionPath);
            }

            // The loops assume every loaded array is at least MAPPIXELWIDTH by MAPPIXELHEIGHT; a
            // smaller array read from a file throws IndexOutOfRangeException here.
            for (int i = 0; i < LimitDefinitions.MAPPIXELWIDTH; i++)
            {
                for (int j = 0; j < LimitDefinitions.MAPPIXELHEIGHT; j++)
                {
                    // A cache cell of 1 only marks the pixel: it sets a zero target cell to 1 and
                    // leaves a nonzero one alone, while larger values add. Example: target 0 with
                    // cache 1 gives 1, target 5 with cache 1 stays 5, target 5 with cache 3 gives
                    // 8.
                    if (cacheMap[i, j] >= 1)
                    {
                        if (cacheMap[i, j] == 1)
                        {
                            if (todayMap[i, j] == 0)
                                todayMap[i, j] = 1;

                            if (weekMap[i, j] == 0)
                                weekMap[i, j] = 1;

                            if (allTimeMap[i, j] == 0)
                                allTimeMap[i, j] = 1;

                            if (isSuspended == true && lastSessionMap[i, j] == 0)
                                lastSessionMap[i, j] = 1;
                        }
                        else if (cacheMap[i, j] > 1)
                        {
                            todayMap[i, j] += cacheMap[i, j];
                            weekMap[i, j] += cacheMap[i, j];
                            allTimeMap[i, j] += cacheMap[i, j];

                            if (isSuspended == true)
                                lastSessionMap[i, j] += cacheMap[i, j];
                        }
                    }
                }
            }

            // Files are written with FileMode.Create, which truncates anything left at the path.
            if (isSuspended == true)
            {
                FileStream lastSessionFile = new FileStream(lastSessionPath, FileMode.Create, FileAccess.Write);
                formatter.Serialize(lastSessionFile, lastSessionMap);
                lastSessionFile.Close();
            }

            FileStream todayFile = new FileStream(todayPath, FileMode.Create, FileAccess.Write);
            formatter.Serialize(todayFile, todayMap);
            todayFile.Close();
            ZallaRio.WriteLine("Updated file: " + todayPath);

            FileStream weekFile = new FileStream(weekPath, FileMode.Create, FileAccess.Write);
            formatter.Serialize(weekFile, weekMap);
            weekFile.Close();
            ZallaRio.WriteLine("Updated file: " + weekPath);

            FileStream allTimeFile = new FileStream(allTimePath, FileMode.Create, FileAccess.Write);
            formatter.Serialize(allTimeFile, allTimeMap);
            allTimeFile.Close();
            ZallaRio.WriteLine("Updated file: " + allTimePath);

            return daily;
        }

        /// <summary>
        /// Follows the same steps as MergeMouseMove for maps under the heat maps folder, one folder
        /// level deeper in filePath, with two differences: every positive cache cell is added to
        /// the targets with no special case for 1, and the last-session load catches any exception
        /// rather than only SerializationException. Its parameters put dtNow before totalHours, the
        /// reverse of MergeMouseMove, and it returns nothing.
        /// </summary>
        public void MergeHeatMap(String filePath, String cacheFile, String gameName, DateTime dtNow, double totalHours, bool isSuspended = false)
        {
            uint[,] cacheMap = null;
            uint[,] todayMap = null;
            uint[,] weekMap = null;
            uint[,] lastSessionMap = null;
            uint[,] allTimeMap = null;

            // filePath adds one folder level under the heat maps folder in both the cache and the
            // local tree.
            String cachePath = Path.Combine(_cachePath, FileDefinitions.HEATMAPSFOLDERNAME, filePath, cacheFile + ".dat");
            String todayPath = Path.Combine(_localPath, FileDefinitions.HEATMAPSFOLDERNAME, filePath, cacheFile + "_today.dat");
            String weekPath = Path.Combine(_localPath, FileDefinitions.HEATMAPSFOLDERNAME, filePath, cacheFile + "_week.dat");
            String lastSessionPath = Path.Combine(_localPath, FileDefinitions.HEATMAPSFOLDERNAME, filePath, cacheFile + "_lastsession.dat");
            String allTimePath = Path.Combine(_localPath, FileDefinitions.HEATMAPSFOLDERNAME, filePath, cacheFile + "_allTime.dat");

            bool isCurrentWeek = false;
            bool isToday = false;

            if (!File.Exists(todayPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(todayPath));
            }

            /*** Update XML START **/
            String logPath = Path.Combine(_localPath, FileDefinitions.HEATMAPSFOLDERNAME, filePath, cacheFile + ".xml");
            // The log handling matches MergeMouseMove: createXML for a missing or unreadable log,
            // otherwise flags from the stored LastUpdate followed by updateStats.
            if (!File.Exists(logPath))
            {
                createXML(logPath, dtNow, gameName, totalHours);
            }
            else
            {
                XDocument doc = null;
                
                try
                {
                    doc = XDocumentSafe.Load(logPath);
                }
                catch (Exception ex)
                {
                    doc = null;
                }

                if (doc == null)
                {
                    File.Delete(logPath);
                    createXML(logPath, dtNow, gameName, totalHours);
                }
                else
                {
                    DateTime lastUpdateDate = getLastUpdate(doc);
                    isCurrentWeek = IsCurrentWeek(lastUpdateDate);
                    if (lastUpdateDate.Date.CompareTo(dtNow.Date) == 0)
                    {
                        isToday = true;
                    }

                    updateLastUpdate(doc, dtNow);
                    updateLastPlayed(doc, dtNow);
                    updateStats(doc, totalHours, isCurrentWeek, isToday, isSuspended);
                    XDocumentSafe.SafeSave(doc, logPath);
                }
            }

            /*** Update XML END **/

            //http://msdn.microsoft.com/en-us/library/72hyey7b%28v=vs.110%29.aspx
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new MapBinder();
            ZallaRio.WriteLine("HeatMap Merge: Start of Deserialize");
            FileStream fsIn;

            try
            {
                using (fsIn = new FileStream(cachePath, FileMode.Open))
                    cacheMap = (uint[,])formatter.Deserialize(fsIn);
                fsIn.Close();
            }
            catch (System.Runtime.Serialization.SerializationException x)
            {
                ZallaRio.WriteLine("Serialization Exception: " + cachePath);
                cacheMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
            }

            if (File.Exists(allTimePath))
            {
                try
                {
                    using (fsIn = new FileStream(allTimePath, FileMode.Open))
                        allTimeMap = (uint[,])formatter.Deserialize(fsIn);
                    fsIn.Close();
                }
                catch (System.Runtime.Serialization.SerializationException x)
                {
                    ZallaRio.WriteLine("Serialization Exception: " + allTimePath);
                    allTimeMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                }
            }
            else
            {
                allTimeMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
            }
            File.Delete(allTimePath);

            // Today and week maps reset to zeros unless their period continues, as in
            // MergeMouseMove.
            if (File.Exists(todayPath) && isToday != false)
            {
                try
                {
                    using (fsIn = new FileStream(todayPath, FileMode.Open))
                        todayMap = (uint[,])formatter.Deserialize(fsIn);
                    fsIn.Close();
                }
                catch (System.Runtime.Serialization.SerializationException x)
                {
                    ZallaRio.WriteLine("Serialization Exception: " + todayPath);
                    todayMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                }
            }
            else
            {
                todayMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
            }
            File.Delete(todayPath);

            if (File.Exists(weekPath) && isCurrentWeek != false)
            {
                try
                {
                    using (fsIn = new FileStream(weekPath, FileMode.Open))
                        weekMap = (uint[,])formatter.Deserialize(fsIn);
                    fsIn.Close();
                }
                catch (System.Runtime.Serialization.SerializationException x)
                {
                    ZallaRio.WriteLine("Serialization Exception: " + weekPath);
                    weekMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                }
            }
            else
            {
                weekMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
            }
            File.Delete(weekPath);


            if (!isSuspended)
            {
                if (File.Exists(lastSessionPath))
                {
                    File.Delete(lastSessionPath);
                }
                File.Copy(cachePath, lastSessionPath, true);
            }
            else
            {
                if (File.Exists(lastSessionPath))
                {
                    try
                    {
                        using (fsIn = new FileStream(lastSessionPath, FileMode.Open))
                            lastSessionMap = (uint[,])formatter.Deserialize(fsIn);
                        fsIn.Close();
                    }
                    catch
                    {
                        // This catch takes any exception, so a missing or locked last-session file
                        // and a bad type both end in a zeroed map.
                        ZallaRio.WriteLine("Serialization Exception: " + lastSessionPath);
                        lastSessionMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                    }
                }
                else
                {
                    lastSessionMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                }

                File.Delete(lastSessionPath);
            }

            ZallaRio.WriteLine("HeatMap Merge: End of Deserialize");

            //Get new local sessions to parse into the history analytics
            ZallaRio.WriteLine("HeatMap Merge: End of Merge Loop");
            for (int i = 0; i < LimitDefinitions.MAPPIXELWIDTH; i++)
            {
                for (int j = 0; j < LimitDefinitions.MAPPIXELHEIGHT; j++)
                {

                    // Each positive cell adds its full count: a target of 5 with a cache of 1
                    // becomes 6, where the mouse-move rule would keep 5.
                    if (cacheMap[i, j] > 0)
                    {
                        todayMap[i, j] += cacheMap[i, j];
                        weekMap[i, j] += cacheMap[i, j];
                        allTimeMap[i, j] += cacheMap[i, j];

                        if (isSuspended == true)
                            lastSessionMap[i, j] += cacheMap[i, j];
                    }

                }
            }
            ZallaRio.WriteLine("HeatMap Merge: End of Merge Loop");

            if (isSuspended == true)
            {
                FileStream lastSessionFile = new FileStream(lastSessionPath, FileMode.Create, FileAccess.Write);
                formatter.Serialize(lastSessionFile, lastSessionMap);
                lastSessionFile.Close();
                ZallaRio.WriteLine("Updated file: " + lastSessionPath);
            }

            FileStream todayFile = new FileStream(todayPath, FileMode.Create, FileAccess.Write);
            formatter.Serialize(todayFile, todayMap);
            todayFile.Close();
            ZallaRio.WriteLine("Updated file: " + todayPath);

            FileStream weekFile = new FileStream(weekPath, FileMode.Create, FileAccess.Write);
            formatter.Serialize(weekFile, weekMap);
            weekFile.Close();
            ZallaRio.WriteLine("Updated file: " + weekPath);

            FileStream allTimeFile = new FileStream(allTimePath, FileMode.Create, FileAccess.Write);
            formatter.Serialize(allTimeFile, allTimeMap);
            allTimeFile.Close();
            ZallaRio.WriteLine("Updated file: " + allTimePath);
        }

        /// <summary>
        /// Removes the whole Data/Local tree, stats and maps alike; an exception is caught and its
        /// message passed to ZallaRio.WriteLine, leaving whatever was not deleted in place.
        /// GetStatsFromStorage and CopyFromOffline recreate the folders they need.
        /// </summary>
        public void InitLocalStats()
        {
            ZallaRio.WriteLine("InitLocalStats Start");

            try
            {
                if (Directory.Exists(_localPath))
                {
                    Directory.Delete(_localPath, true);
                }
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("Exception on InitLocalStats: " + ex.Message);
            }
            ZallaRio.WriteLine("InitLocalStats End");
        }

        /// <summary>
        /// Deletes this user code's offline heat map and mouse map backups; each deletion has its
        /// own try block, so a failure on the first does not stop the second.
        /// </summary>
        public void InitOffline()
        {
            String offHeatmapsPath = Path.Combine(_offlinePath, AnalyticsSettings.GetCurrentUserCode(), FileDefinitions.HEATMAPSFOLDERNAME);
            String offMousemapsPath = Path.Combine(_offlinePath, AnalyticsSettings.GetCurrentUserCode(), FileDefinitions.MOUSEMAPSFOLDERNAME);

            try
            {
                if (Directory.Exists(offHeatmapsPath))
                {
                    Directory.Delete(offHeatmapsPath, true);
                }
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("Exception on InitOffline (Heatmap): " + ex.Message);
            }

            try
            {
                if (Directory.Exists(offMousemapsPath))
                {
                    Directory.Delete(offMousemapsPath, true);
                }
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("Exception on Initoffline (MouseMove)" + ex.Message);
            }
        }

        /// <summary>
        /// Copies everything under the current user path into Data/Local/&lt;stats folder&gt;,
        /// creating both folders first, then walks the returned destination paths. Files whose path
        /// contains "devicedescriptor" or "UserSettings" are only checked for loadability and
        /// deleted if unreadable; every other file is aged to the current date by InitStatsHistory,
        /// which may also delete it.
        /// </summary>
        public void GetStatsFromStorage()
        {
            String statsPath = AnalyticsSettings.GetCurrentUserPath();

            if (!Directory.Exists(_localPath))
            {
                Directory.CreateDirectory(_localPath);
            }

            String localStatsPath = Path.Combine(_localPath, FileDefinitions.STATSFOLDERNAME);

            if (!Directory.Exists(localStatsPath))
            {
                Directory.CreateDirectory(localStatsPath);
            }

            List<String> onLineStats = CopyDir(statsPath, localStatsPath, true);

            /*Now Parse it, devicedescriptor.xml excluded*/
            foreach (String pathsFiles in onLineStats)
            {
                // Contains is a case-sensitive substring test on the full destination path, so a
                // folder carrying one of those names exempts every file beneath it.
                if (pathsFiles.Contains("devicedescriptor") || pathsFiles.Contains("UserSettings"))
                {
                    XDocument doc = null;

                    try
                    {
                        doc = XDocumentSafe.Load(pathsFiles);
                    }
                    catch (Exception ex)
                    {
                        doc = null;
                    }

                    if (doc == null) //If doc has NOT been properly read, Delete file, something gone wrong...
                    {
                        File.Delete(pathsFiles);
                    }

                    continue;
                }
                else
                {
                    InitStatsHistory(pathsFiles);
                }
            }
        }

        /// <summary>
        /// Backs up the local heat map and mouse map trees into the offline folder for the current
        /// user code, overwriting files of the same name; files that exist only in the backup stay
        /// there, and stats are not included.
        /// </summary>
        public void CopyToOffline()
        {
            String offHeatmapsPath = Path.Combine(_offlinePath, AnalyticsSettings.GetCurrentUserCode(), FileDefinitions.HEATMAPSFOLDERNAME);
            String offMousemapsPath = Path.Combine(_offlinePath, AnalyticsSettings.GetCurrentUserCode(), FileDefinitions.MOUSEMAPSFOLDERNAME);

            String localHeatmapsPath = Path.Combine(_localPath, FileDefinitions.HEATMAPSFOLDERNAME);
            String localMousemapsPath = Path.Combine(_localPath, FileDefinitions.MOUSEMAPSFOLDERNAME);

            /*** Backup the Heatmaps ***/
            if (Directory.Exists(localHeatmapsPath))
            {
                CopyDir(localHeatmapsPath, offHeatmapsPath, true);
            }

            /*** Backup the Mousemaps ***/
            if (Directory.Exists(localMousemapsPath))
            {
                CopyDir(localMousemapsPath, offMousemapsPath, true);
            }
        }

        /// <summary>
        /// Restores the offline backups into Data/Local and then, for each restored XML log, calls
        /// InitHeatmaps on its base name and folder so that today and week maps saved on an earlier
        /// day are reset before the next merge. Mouse map logs go through InitHeatmaps too, since
        /// both trees use the same file layout.
        /// </summary>
        public void CopyFromOffline()
        {
            String offHeatmapsPath = Path.Combine(_offlinePath, AnalyticsSettings.GetCurrentUserCode(), FileDefinitions.HEATMAPSFOLDERNAME);
            String offMousemapsPath = Path.Combine(_offlinePath, AnalyticsSettings.GetCurrentUserCode(), FileDefinitions.MOUSEMAPSFOLDERNAME);

            String localHeatmapsPath = Path.Combine(_localPath, FileDefinitions.HEATMAPSFOLDERNAME);
            String localMousemapsPath = Path.Combine(_localPath, FileDefinitions.MOUSEMAPSFOLDERNAME);

            /*** Restore the Heatmaps ***/
            if (Directory.Exists(offHeatmapsPath))
            {
                List<String> heatPaths = CopyDir(offHeatmapsPath, localHeatmapsPath, true);
                foreach (String pathsFiles in heatPaths)
                {
                    // Contains(".xml") matches anywhere in the path; GetFileNameWithoutExtension
                    // then strips the extension, so "<name>.xml" yields "<name>", the prefix to
                    // which InitHeatmaps appends "_today.dat" and "_week.dat".
                    if (pathsFiles.Contains(".xml"))
                    {
                        String filename = Path.GetFileNameWithoutExtension(pathsFiles);
                        String filepath = Path.GetDirectoryName(pathsFiles);
                        InitHeatmaps(filename, filepath);
                    }
                }
            }

            /*** Restore the Mousemaps ***/
            if (Directory.Exists(offMousemapsPath))
            {
                List<String> mousePaths = CopyDir(offMousemapsPath, localMousemapsPath, true);
                foreach (String pathsFiles in mousePaths)
                {
                    if (pathsFiles.Contains(".xml"))
                    {
                        String filename = Path.GetFileNameWithoutExtension(pathsFiles);
                        String filepath = Path.GetDirectoryName(pathsFiles);
                        InitHeatmaps(filename, filepath);
                    }
                }
            }
        }

        /// <summary>
        /// Ages one map's files to the current UTC date without adding data. If the stored
        /// LastUpdate is not today an existing today map is replaced by a zeroed one, and if it is
        /// not the current week the week map likewise; all-time and last-session maps are
        /// untouched. LastUpdate is then set to now, and the order matters: once it has moved
        /// forward, a merge would treat the old today map as the current day's.
        /// </summary>
        public void InitHeatmaps(String datFileName, String datPathName)
        {
            bool isCurrentWeek = false;
            bool isToday = false;

            uint[,] newTodayMap = null;
            uint[,] newWeekMap = null;

            String todayPath = Path.Combine(datPathName, datFileName + "_today.dat");
            String weekPath = Path.Combine(datPathName, datFileName + "_week.dat");
            String xmlPath = Path.Combine(datPathName, datFileName + ".xml");

            XDocument doc = null;

            // A load that throws deletes the log and returns, leaving the .dat files as they were.
            try
            {
                doc = XDocumentSafe.Load(xmlPath);
            }
            catch (Exception ex)
            {
                File.Delete(xmlPath);
                return;
            }

            DateTime lastUpdateDate = getLastUpdate(doc);
            DateTime dtNow = DateTime.UtcNow;

            isCurrentWeek = IsCurrentWeek(lastUpdateDate);
            if (lastUpdateDate.Date.CompareTo(dtNow.Date) == 0)
            {
                isToday = true;
            }

            // No binder is set because this formatter only serializes.
            BinaryFormatter formatter = new BinaryFormatter();

            if (isToday == false)
            {
                newTodayMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                //Delete Today.
                if (File.Exists(todayPath))
                {
                    // Only an existing file is replaced; a missing today map stays missing and the
                    // next merge starts it from zeros.
                    File.Delete(todayPath);
                    FileStream todayFile = new FileStream(todayPath, FileMode.Create, FileAccess.Write);
                    formatter.Serialize(todayFile, newTodayMap);
                    todayFile.Close();
                }
            }

            if (isCurrentWeek == false)
            {
                newWeekMap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
                //Delete Week.
                if (File.Exists(weekPath))
                {
                    File.Delete(weekPath);
                    FileStream weekFile = new FileStream(weekPath, FileMode.Create, FileAccess.Write);
                    formatter.Serialize(weekFile, newWeekMap);
                    weekFile.Close();
                }
            }


            // Only LastUpdate moves; the hour and game totals in the log stay as stored.
            updateLastUpdate(doc, dtNow);
            XDocumentSafe.SafeSave(doc, xmlPath);
        }

        /// <summary>
        /// Ages one stats XML to the current UTC date without adding data: it applies the
        /// Yesterday, Today, ThisWeek, month-shift, Month1 and ThisYear rules of MergeDataStats but
        /// removes restarting sections instead of refilling them, then stamps LastUpdate. A file
        /// that fails Parser.IsValidStatsXML or does not load is deleted instead.
        /// </summary>
        private void InitStatsHistory(String xmlFile)
        {
            //Parse passed-in xml file
            if (!Parser.IsValidStatsXML(xmlFile))
            {
                // If not valid, delete file for a fresh start and break
                ZallaRio.WriteLine("XML File Invalid: " + xmlFile + " : deleting file....");
                File.Delete(xmlFile);
                return;
            }

            XDocument doc = null;
            try
            {
                    doc = XDocumentSafe.Load(xmlFile);
            }
            catch(Exception ex)
            {
                doc = null;
            }

            if(doc==null)
            {
                File.Delete(xmlFile);
                return;
            }

            DateTime lastUpdateDate = getLastUpdate(doc);
            DateTime dtNow = DateTime.UtcNow;
            int monthDiff1 = (dtNow.Year - lastUpdateDate.Year) * 12 + (dtNow.Month - lastUpdateDate.Month);
            int monthDiff10 = dtNow.Year - lastUpdateDate.Year;

            XMLStatsWriter writer = new XMLStatsWriter();

            //Clean up Today Stats
            DeviceStats todayStats = DeviceStats.Load(xmlFile, XmlDefinitions.TODAY);

            // Same rule as MergeDataStats: exactly one day moves Today into Yesterday, any other
            // nonzero gap removes Yesterday.
            TimeSpan daysBetween = dtNow.Date - lastUpdateDate.Date;

            if (daysBetween.Days == 1)
            {
                writer.updateElements(todayStats.Stats, doc, XmlDefinitions.YESTERDAY, false); //Replace yesterday
            }
            else if (daysBetween.Days != 0)
            {
                writer.updateElements(todayStats.Stats, doc, XmlDefinitions.YESTERDAY, true); //Delete yesterday
            }

            // Today is removed only after its values were copied to Yesterday above; todayStats
            // was read from the file before either change.
            if (lastUpdateDate.Date.CompareTo(dtNow.Date) != 0)
            {
                writer.updateElements(todayStats.Stats, doc, XmlDefinitions.TODAY, true); //Delete Today
            }

            // ThisWeek is removed when IsCurrentWeek places the stored date in another week
            // number.
            if (!IsCurrentWeek(lastUpdateDate))
            {
                writer.updateElements(todayStats.Stats, doc, XmlDefinitions.THISWEEK, true);//Delete This Week elements
            }

            // Same downward shift as in MergeDataStats, but it runs even when monthDiff1 is 0,
            // where j equals i for every slot and nothing moves.
            for (int i = 6; i >= 1; i--)
            {
                int j = i + monthDiff1;
                String orgTag = "Month" + i.ToString();
                String newTag = "Month" + j.ToString();

                if (j > 6)
                {
                    writer.updateElements(todayStats.Stats, doc, orgTag, true); //Shifted past Month6, delete it.
                }
                else if (j != i)
                {
                    DeviceStats monthStats = DeviceStats.Load(xmlFile, orgTag);
                    writer.updateElements(monthStats.Stats, doc, newTag, false); //Move the element to month+diff,
                    writer.updateElements(todayStats.Stats, doc, orgTag, true); //then delete the original element.
                }
            }

            //Set this after cleaning up max month
            if (monthDiff1 != 0)
            {
                // A nonzero difference means Month1 no longer holds the current month, so its
                // section is removed.
                writer.updateElements(todayStats.Stats, doc, XmlDefinitions.MONTH1, true); //Delete Month1 as well
            }

            // ThisYear is removed when the year numbers differ.
            if (monthDiff10 != 0)
            {
                writer.updateElements(todayStats.Stats, doc, XmlDefinitions.THISYEAR, true);
            }

            //Regardless of anything, update lastupdate with today's call
            writer.updateLastUpdate(dtNow, doc);

            XDocumentSafe.SafeSave(doc, xmlFile);
        }

        /// <summary>
        /// Recursively copies sourceDirName into destDirName, overwriting files of the same name,
        /// and returns the destination path of every copied file, each folder's files before those
        /// of its subfolders. A missing source returns an empty list and creates nothing; an
        /// existing source creates destDirName even when it holds no files.
        /// </summary>
        private List<String> CopyDir(String sourceDirName, String destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            List<String> returnList = new List<String>();

            if (!dir.Exists)
            {
                return new List<String>();
            }

            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                String temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
                returnList.Add(temppath);
            }

            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    String temppath = Path.Combine(destDirName, subdir.Name);
                    // Each subfolder's results are appended, so callers get one flat list covering
                    // the whole tree.
                    returnList.AddRange(CopyDir(subdir.FullName, temppath, copySubDirs));
                }
            }

            return returnList;
        }
    }
}
