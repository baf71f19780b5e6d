/*
 * Reads per-device usage statistics from an XML stats file and exposes them both as one selected
 * period and as a fixed set of history periods. Load(path) creates an instance whose constructor
 * pre-fills one empty StatsData per HistoryTypes value, then fills each in place through the
 * LoadPeriod dispatcher. That dispatcher maps each period to an XML section name, or sums monthly
 * sections for the 3- and 6-month spans. After each load, ProcessComputedValues derives click,
 * keystroke, distance and wheel totals. AddStats and the + operator merge instances period by
 * period, except LastSession, keeping the later timestamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ixtelin.DataTracking.Logs;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.Common.Utils;
using System.Xml.Linq;

namespace Ixtelin.DataTracking.Common
{
	public class DeviceStats
    {
		#region P R I V . V A R S

		/// <summary>
		/// Stays null until the Stats setter or Load(path, period) assigns it, so the properties
		/// that read it require one of those first.
		/// </summary>
		StatsData _Stats = null;
		DateTime _LastUpdated = DateTime.MinValue;
        DateTime _LastPlayed = DateTime.MinValue;

		/// <summary>
		/// Always holds the same fourteen keys from the constructor; AddStats indexes another
		/// instance's dictionary by these keys, which relies on both having been built the same
		/// way.
		/// </summary>
		Dictionary<HistoryTypes, StatsData> _StatsHistory = new Dictionary<HistoryTypes, StatsData>();

		/// <summary>
		/// Stay at -1 until SetStats finds a non-empty button or key list.
		/// </summary>
		double _Clicks = -1;
		double _Keystrokes = -1;

		#endregion

		#region C T O R  &  D T O R

		public DeviceStats()
		{
			InitializeStatsHistory();
		}

		void InitializeStatsHistory()
		{
			// Load(path) fills these StatsData objects in place while enumerating, so every period
			// to be read must already be present here.
			_StatsHistory.Add(HistoryTypes.LastSession, new StatsData());
			_StatsHistory.Add(HistoryTypes.Today, new StatsData());
			_StatsHistory.Add(HistoryTypes.Yesterday, new StatsData());
			_StatsHistory.Add(HistoryTypes.ThisWeek, new StatsData());
			_StatsHistory.Add(HistoryTypes.ThisMonth, new StatsData());
			_StatsHistory.Add(HistoryTypes.Last3Months, new StatsData());
			_StatsHistory.Add(HistoryTypes.Last6Months, new StatsData());
			_StatsHistory.Add(HistoryTypes.ThisYear, new StatsData());
			_StatsHistory.Add(HistoryTypes.AllTime, new StatsData());

			_StatsHistory.Add(HistoryTypes.Month2, new StatsData());
			_StatsHistory.Add(HistoryTypes.Month3, new StatsData());
			_StatsHistory.Add(HistoryTypes.Month4, new StatsData());
			_StatsHistory.Add(HistoryTypes.Month5, new StatsData());
			_StatsHistory.Add(HistoryTypes.Month6, new StatsData());
		}

		~DeviceStats()
		{
		}
		#endregion

		#region P U B . M E T H O D S

		public DateTime LastUpdated { get { return _LastUpdated; } set { _LastUpdated = value; } }
        public DateTime LastPlayed { get { return _LastPlayed; } set { _LastPlayed = value; } }
        
        public string GameGuid { get; set; }
		public Dictionary<HistoryTypes, StatsData> StatsHistory { get { return _StatsHistory; } }

		public StatsData Stats { get { return _Stats; } set { SetStats(value); } }

		/// <summary>
		/// Only button ids 1 through 7 count as clicks, e.g. id 1 = 10 and id 8 = 5 give 10.
		/// Keystrokes add key values and DKM values, but only when KeyList is non-empty. Empty
		/// lists leave the previous totals.
		/// </summary>
		void SetStats(StatsData value)
		{
			_Stats = value;
			if (_Stats.ButtonList != null && _Stats.ButtonList.Count() > 0)
			{
				_Clicks = 0;
                foreach (var s in _Stats.ButtonList)
                {
                    if (s.Id >= 1 && s.Id <= 7)
                        _Clicks += s.Value;
                }
			}
			if (_Stats.KeyList != null && _Stats.KeyList.Count() > 0)
			{
				_Keystrokes = 0;

                foreach(var k in _Stats.KeyList)
                    _Keystrokes += k.Value;

                foreach (var dkm in _Stats.DKMList)
                    _Keystrokes += dkm.Value;
			}
		}
		public double Clicks { get { return _Clicks; } }
		public double Distance { get { return _Stats.MouseDistance.TotalDistanceX + _Stats.MouseDistance.TotalDistanceY; } }
		public double Keystrokes { get { return _Keystrokes; } }
		public double KeystrokeDistance { get { return _Stats.KeysDistance; } }
		public double Macros { get { return _Stats.Macros; } }
		public double ProfileSwitches { get { return _Stats.Profiles; } }
		public double MouseWheelRotation { get { return _Stats.MouseDistance.WheelRotation; } }

		#endregion

		#region P R I V . M E T H O D S

		/// <summary>
		/// Returns -1 only for null or empty input. A failed TryParse overwrites val with 0, so
		/// unparsable text gives 0. A "0x" prefix switches to hex, so "0x1A" gives 26.
		/// </summary>
		private static int SafeStringToInt(string str)
		{
			int val = -1;
			if (string.IsNullOrEmpty(str))
				return val;
			if (str.StartsWith("0x"))
			{
				if (int.TryParse(str.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber, System.Globalization.NumberFormatInfo.InvariantInfo, out val))
					return val;
			}
			else
			{
				if (int.TryParse(str, out val))
					return val;
			}
			return val;
		}

		/// <summary>
		/// TryParse always assigns val, so null or unparsable text gives 0, not -1.
		/// </summary>
		private static double SafeStringToDouble(string str)
		{
			double val = -1;
			double.TryParse(str, System.Globalization.NumberStyles.Number, System.Globalization.NumberFormatInfo.InvariantInfo, out val);
			return val;
		}

		private static void LoadHeader(XDocument doc, StatsData stats)
		{
			if (doc == null || stats == null)
				return;
			var appTag = doc.Element(XmlDefinitions.APPLICATION);
			stats.AppName = (string)appTag.Element(XmlDefinitions.APPLICATIONNAME);
		}

        /// <summary>
        /// ThisMonth reads MONTH1, while Last3Months and Last6Months are sums built by
        /// LoadMonthlyStats rather than sections of their own.
        /// </summary>
        private static void LoadPeriod(XDocument doc, StatsData stats, HistoryTypes history)
        {
            switch(history)
            {
                case HistoryTypes.LastSession:
                    LoadPeriod(doc, stats, XmlDefinitions.LASTSESSION); break;
                case HistoryTypes.Today:
                    LoadPeriod(doc, stats, XmlDefinitions.TODAY); break;
                case HistoryTypes.Yesterday:
                    LoadPeriod(doc, stats, XmlDefinitions.YESTERDAY); break;
                case HistoryTypes.ThisWeek:
                    LoadPeriod(doc, stats, XmlDefinitions.THISWEEK); break;
                case HistoryTypes.ThisMonth:
                    LoadPeriod(doc, stats, XmlDefinitions.MONTH1); break;
                case HistoryTypes.Last3Months:
                    LoadMonthlyStats(doc, stats, 3); break;
                case HistoryTypes.Last6Months:
                    LoadMonthlyStats(doc, stats, 6); break;
                case HistoryTypes.ThisYear:
                    LoadPeriod(doc, stats, XmlDefinitions.THISYEAR); break;
                case HistoryTypes.AllTime:
                    LoadPeriod(doc, stats, XmlDefinitions.ALLTIME); break;
                case HistoryTypes.Month2:
                    LoadPeriod(doc, stats, XmlDefinitions.MONTH2); break;
                case HistoryTypes.Month3:
                    LoadPeriod(doc, stats, XmlDefinitions.MONTH3); break;
                case HistoryTypes.Month4:
                    LoadPeriod(doc, stats, XmlDefinitions.MONTH4); break;
                case HistoryTypes.Month5:
                    LoadPeriod(doc, stats, XmlDefinitions.MONTH5); break;
                case HistoryTypes.Month6:
                    LoadPeriod(doc, stats, XmlDefinitions.MONTH6); break;
                default:
                    break;
            }
        }

		/// <summary>
		/// Each month loads into a fresh StatsData before being added, so sections never overwrite
		/// each other. A value of 6 adds MONTH4 to MONTH6; any other value sums only MONTH1 to
		/// MONTH3.
		/// </summary>
		private static void LoadMonthlyStats(XDocument doc, StatsData stats, int months)
		{
			StatsData s1 = new StatsData();
			StatsData s2 = new StatsData();
			StatsData s3 = new StatsData();
            LoadPeriod(doc, s1, XmlDefinitions.MONTH1);
            LoadPeriod(doc, s2, XmlDefinitions.MONTH2);
            LoadPeriod(doc, s3, XmlDefinitions.MONTH3);
			stats.AddStats(s1);
			stats.AddStats(s2);
			stats.AddStats(s3);
			if (months == 6)
			{
				s1 = new StatsData();
				s2 = new StatsData();
				s3 = new StatsData();
                LoadPeriod(doc, s1, XmlDefinitions.MONTH4);
                LoadPeriod(doc, s2, XmlDefinitions.MONTH5);
                LoadPeriod(doc, s3, XmlDefinitions.MONTH6);
				stats.AddStats(s1);
				stats.AddStats(s2);
				stats.AddStats(s3);
			}
			s1 = null;
			s2 = null;
			s3 = null;
			ProcessComputedValues(stats);
		}

		/// <summary>
		/// Only the first element with the period name anywhere in the document is read. A missing
		/// section returns early and leaves stats unchanged.
		/// </summary>
		private static void LoadPeriod(XDocument doc, StatsData stats, string periodname)
		{
			if (doc == null || stats == null)
				return;
			var elements = doc.Descendants(periodname);
			if (elements == null || elements.Count() == 0)
				return;
			var ele = elements.First();

			stats.TotalGames = SafeStringToInt((string)ele.Element(XmlDefinitions.TOTALGAMES));
			// Negative results, including the -1 that SafeStringToInt returns for a missing
			// element, are clamped to 0 for games and hours only.
			stats.TotalGames = (stats.TotalGames < 0) ? 0 : stats.TotalGames;
			stats.TotalHours = SafeStringToDouble((string)ele.Element(XmlDefinitions.TOTALHOURS));
			stats.TotalHours = (stats.TotalHours < 0) ? 0 : stats.TotalHours;
			// Application name and GUID come from the document's APPLICATION element, not the
			// period section, so every period carries the same values.
			var appTag = doc.Element(XmlDefinitions.APPLICATION);
			stats.AppName = (string)appTag.Element(XmlDefinitions.APPLICATIONNAME);
			stats.GUID = (string)appTag.Element(XmlDefinitions.GUID);
			var mouseTag = ele.Element(XmlDefinitions.MOUSEDISTANCE);
			stats.MouseDistance.TotalDistanceX = SafeStringToDouble((string)mouseTag.Element(XmlDefinitions.TOTALDISTANCEX));
			stats.MouseDistance.TotalDistanceY = SafeStringToDouble((string)mouseTag.Element(XmlDefinitions.TOTALDISTANCEY));
			stats.MouseDistance.WheelRotation = SafeStringToDouble((string)mouseTag.Element(XmlDefinitions.WHEELROTATION));
			stats.KeysDistance = SafeStringToDouble((string)ele.Element(XmlDefinitions.KEYSDISTANCE));
			stats.Profiles = SafeStringToInt((string)ele.Element(XmlDefinitions.PROFILES));
			stats.Macros = SafeStringToInt((string)ele.Element(XmlDefinitions.MACROS));
			stats.Keymaps = SafeStringToInt((string)ele.Element(XmlDefinitions.KEYMAPS));

			stats.ButtonList = ele.Descendants(XmlDefinitions.BUTTON).Select(btn =>
				new Button() { Id = SafeStringToInt((string)btn.Attribute(XmlDefinitions.ID)), Value = SafeStringToInt(btn.Value) }).ToList();

            stats.KeyList = ele.Descendants(XmlDefinitions.KEY).Select(key =>
                new Key() { Keystring = (string)key.Attribute(XmlDefinitions.ID), Value = SafeStringToInt(key.Value) }).ToList();

            stats.DKMList = ele.Descendants(XmlDefinitions.DKM).Select(dkm =>
                new DKM() { Keystring = (string)dkm.Attribute(XmlDefinitions.ID), Value = SafeStringToInt(dkm.Value) }).ToList();

			ProcessComputedValues(stats);
		}

		/// <summary>
		/// Repeats the click and keystroke rules of SetStats but stores the results on the
		/// StatsData. It also sets the distance as X plus Y, e.g. 300 and 400 give 700.
		/// </summary>
		private static void ProcessComputedValues(StatsData stats)
		{
            if (stats.ButtonList != null && stats.ButtonList.Count() > 0)
            {
                stats.Clicks = 0;
                foreach(var s in stats.ButtonList)
                {
                    if(s.Id >= 1 && s.Id <= 7)
                      stats.Clicks += s.Value;    
                }
            }
            if (stats.KeyList != null && stats.KeyList.Count() > 0)
            {
                stats.Keystrokes = 0;
                foreach (var k in stats.KeyList)
                    stats.Keystrokes += k.Value;

                foreach (var dkm in stats.DKMList)
                    stats.Keystrokes += dkm.Value;
            }
            stats.MouseDistanceValue = stats.MouseDistance.TotalDistanceX + stats.MouseDistance.TotalDistanceY;
			stats.WheelRotation = stats.MouseDistance.WheelRotation;
		}
		#endregion

		#region S T A T I C  M E T H O D S

		/// <summary>
		/// Returns an instance only when the profiles count parsed above -1; an empty profiles
		/// element in the found section yields -1 and null. The history dictionary stays
		/// empty-valued here; only Stats is filled.
		/// </summary>
		public static DeviceStats Load(string filepath, string period)
		{
			if (!File.Exists(filepath))
				return null;
			var doc = XDocument.Load(filepath);
			StatsData stats = new StatsData();
			LoadPeriod(doc, stats, period);
			if(stats.Profiles > -1)
			{
				DeviceStats deviceStats = new DeviceStats();
				deviceStats.SetStats(stats);
				return deviceStats;
			}
			return null;
		}

		public static DeviceStats Load(string filepath)
		{
			if (!File.Exists(filepath))
				return null;

            XDocument doc = null;

            // Any exception from parsing or reading is logged through ZallaRio.WriteLine and
            // turned into a null result.
            try
            {
                ZallaRio.WriteLine("Loading file: " + filepath);

                doc = XDocument.Load(filepath);

                var deviceData = new DeviceStats();
                // Only the contents of each StatsData change, not the dictionary, so enumerating
                // while loading is allowed.
                foreach (var pair in deviceData._StatsHistory)
                {
                    LoadPeriod(doc, pair.Value, pair.Key);
                }
                if (doc != null)
                {
                    string dtStr = Parser.GetElementValue(doc, XmlDefinitions.TIMESTAMP);
                    // A missing element leaves the timestamps at DateTime.MinValue, which AddStats
                    // treats as older than any real date.
                    deviceData.LastUpdated = (dtStr != null) ? dtStr.ToDateTime(DateTime.MinValue) : DateTime.MinValue;
                    dtStr = Parser.GetElementValue(doc, XmlDefinitions.LASTPLAYED);
                    deviceData.LastPlayed = (dtStr != null) ? dtStr.ToDateTime(DateTime.MinValue) : DateTime.MinValue;
                    deviceData.GameGuid = Parser.GetElementValue(doc, XmlDefinitions.GUID);
                }

                return deviceData;
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("ERROR: Could not correctly load file: " + ex.Message);
                return null;
            }
		}

		public bool Save(DeviceStats stats, string filepath)
		{
			return true;
		}
		#endregion

		/// <summary>
		/// Sums each period of ds into this instance and recomputes its derived values. LastSession
		/// is skipped, so a merged result keeps its own last session. Stats, Clicks and Keystrokes
		/// are not merged; a null ds changes nothing.
		/// </summary>
		public void AddStats(DeviceStats ds)
		{
			if (ds == null)
				return;

			StatsData tmp;
			foreach (var key in _StatsHistory)
			{
				if (key.Value != null && ds._StatsHistory[key.Key] != null && key.Key != HistoryTypes.LastSession)
				{
					tmp = key.Value;
					tmp.AddStats(ds._StatsHistory[key.Key]);
					ProcessComputedValues(tmp);
				}
			}
			if (ds.LastUpdated > this.LastUpdated)
				this.LastUpdated = ds.LastUpdated;
            if (ds.LastPlayed > this.LastPlayed)
                this.LastPlayed = ds.LastPlayed;
		}

		// adding two DeviceStats objects together
		public static DeviceStats operator +(DeviceStats s1, DeviceStats s2)
		{
			// Always returns a new instance, so neither operand is modified; because AddStats
			// ignores null, one null operand yields a copy of the other's sums, and two nulls
			// yield empty periods.
			DeviceStats answer = new DeviceStats();
			if (s1 == null)
			{
				answer.AddStats(s2);
			}
			else
			{
				answer.AddStats(s1);
				answer.AddStats(s2);
			}
			return answer;
		}
    }
}
