/*
 * Holds one game's mouse-map and heatmap data. The constructor creates a single MouseMapDevice
 * plus two fixed heatmap devices: the all-devices entry at index 0 and the other-devices entry at
 * index 1. AddHeatmapDevice appends per-device entries from index 2 on. LoadMouseMapXml reads
 * timestamps and per-history hours from the file at MouseMapXmlPath, so that path must be set
 * first. LoadHeatmapXml loads the appended devices and folds their timestamps and hours into entry
 * 0. The getters pick a heatmap device by DeviceDescriptor and fall back to null,
 * DateTime.MinValue or 0.0 when none matches.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.FrontEnd
{
    public class GameMapsItem
    {
        private GameItem _Game;
        public GameItem Game { get { return _Game; } set { _Game = value; } }

        // mouse map
        private string _MouseMapXmlPath;
        public string MouseMapXmlPath { get { return _MouseMapXmlPath; } set { _MouseMapXmlPath = value; } }
        private string _AppDir = "";

        /// <summary>
        /// Set to true only after LoadMouseMapXml parses the file; the public setter lets callers
        /// clear it so the file is read again.
        /// </summary>
        private bool _MouseMapXmlLoaded;

        /// <summary>
        /// DateTime.MinValue in these fields means the value was never read, or was missing or
        /// unparsable in the XML.
        /// </summary>
        private DateTime _LastUpdatedMouseMap = DateTime.MinValue;
        private DateTime _LastUpdatedHeatmap = DateTime.MinValue;

        private DateTime _LastPlayedHeatmap = DateTime.MinValue;
        private DateTime _LastPlayedMouseMap = DateTime.MinValue;

        public DateTime LastPlayedMouseMap { get { return _LastPlayedMouseMap; } }

        /// <summary>
        /// Holds one entry per value in SUPPORTEDHISTORY, pre-filled with 0.0 by the constructor,
        /// so LoadMouseMapXml can assign through the indexer.
        /// </summary>
        private Dictionary<HistoryTypes, double> _HoursPlayedPerHistoryMouseMap = new Dictionary<HistoryTypes, double>();
        /// <summary>
        /// A history type that has no entry yields 0.0 rather than throwing.
        /// </summary>
        public double GetHoursPlayedMouseMap(HistoryTypes history)
        {
            if (_HoursPlayedPerHistoryMouseMap.ContainsKey(history))
            {
                return _HoursPlayedPerHistoryMouseMap[history];
            }
            return 0.0;
        }

        /// <summary>
        /// GetMouseMap reads only index 0, which is the device the constructor creates.
        /// </summary>
        private List<MouseMapDevice> _MouseMapDevices = new List<MouseMapDevice>();
        /// <summary>
        /// Order matters: index 0 is the all-devices aggregate and index 1 is the other-devices
        /// entry; LoadHeatmapXml relies on both positions.
        /// </summary>
        private List<HeatmapDevice> _HeatmapDevices = new List<HeatmapDevice>();

        private bool _HeatmapXmlLoaded;
        public bool MouseMapXmlLoaded { get { return _MouseMapXmlLoaded; } set { _MouseMapXmlLoaded = value; } }
        public bool HeatmapXmlLoaded { get { return _HeatmapXmlLoaded; } set { _HeatmapXmlLoaded = value; } }

        public GameMapsItem(string appdir, string heatmapfolder, string mousemapfolder, string heatmapcachefolder, string mousemapcachefolder, string safefilename)
        {
            _AppDir = appdir;

            MouseMapDevice mmd = new MouseMapDevice(appdir, mousemapfolder, mousemapcachefolder, safefilename);
            _MouseMapDevices.Add(mmd);

            // Must stay first, because LoadHeatmapXml treats _HeatmapDevices[0] as the aggregate
            // target.
            HeatmapDevice hmd = HeatmapDevice.GenerateHeatmapDeviceAllDevices(appdir, heatmapfolder, heatmapcachefolder, safefilename);
            _HeatmapDevices.Add(hmd);


            HeatmapDevice hmdOthers = HeatmapDevice.GenerateHeatmapDeviceOtherDevices(appdir, heatmapfolder, heatmapcachefolder, safefilename);
            _HeatmapDevices.Add(hmdOthers);




            

            // Runs after the devices are built so the hours dictionary is ready before any load.
            InitializeHoursPlayedHistory();
        }

        private void InitializeHoursPlayedHistory()
        {
            // init with dummy values
            foreach (HistoryTypes history in MapDeviceBase<MapDataMouse>.SUPPORTEDHISTORY)
            {
                _HoursPlayedPerHistoryMouseMap.Add(history, 0.0);
            }
        }

        public bool LoadMouseMapXml()
        {
            try
            {
                // An unset or empty path returns false without logging and leaves
                // _MouseMapXmlLoaded unchanged.
                if (string.IsNullOrEmpty(_MouseMapXmlPath)) { return false; }

                ZallaRio.WriteLine("Loading file: " + _MouseMapXmlPath);

                // XDocument.Load throws on a missing file or malformed XML; the catch logs the
                // error and returns false, leaving the loaded flag unchanged.
                XDocument _xDocMouse = XDocument.Load(_MouseMapXmlPath);

                if (_xDocMouse != null)
                {

                    string val = Parser.GetElementValue(_xDocMouse, XmlDefinitions.TIMESTAMP);
                    // A missing TIMESTAMP element gives MinValue, and an unparsable one gets
                    // MinValue through the SafeConverter fallback.
                    _LastUpdatedMouseMap = (val != null) ? SafeConverter.ToDateTime(val, DateTime.MinValue) : DateTime.MinValue;
                    val = Parser.GetElementValue(_xDocMouse, XmlDefinitions.LASTPLAYED);
                    _LastPlayedMouseMap = (val != null) ? SafeConverter.ToDateTime(val, DateTime.MinValue) : DateTime.MinValue;

                    foreach (HistoryTypes history in MapDeviceBase<MapDataMouse>.SUPPORTEDHISTORY)
                    {
                        // The hours are read from the TOTALHOURS child of each history's element.
                        // A missing or bad value writes 0.0, which overwrites any figure from an
                        // earlier load.
                        val = Parser.GetElementValue(_xDocMouse, Parser.HistoryToXmlString(history), XmlDefinitions.TOTALHOURS);
                        _HoursPlayedPerHistoryMouseMap[history] = (val != null) ? SafeConverter.ToDouble(val, 0.0) : 0.0;
                    }
                }
                // Reached only when no exception was thrown.
                _MouseMapXmlLoaded = true;

                ZallaRio.WriteLine("Successfully loaded file: " + _MouseMapXmlPath);
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("ERROR: LoadMapXml (mousemap) failed: " + e.Message);
                return false;
            }
            return true;
        }


        public void LoadHeatmapXml()
        {
            // consume any additional:
            if (_HeatmapDevices.Count < 2) { return; }
            // Indexes 0 and 1 are the fixed entries from the constructor, so only devices added
            // through AddHeatmapDevice are loaded here.
            for (int i = 2; i < _HeatmapDevices.Count; i++)
            { _HeatmapDevices[i].LoadMapXml(); }
         
            // I am not currently merging heatmap all-devices with the per-device maps.
            HeatmapDevice hmdall = HeatmapDevices[0];
            // LastUpdated is reset so the loop below recomputes it as the latest value across
            // added devices. LastPlayed is not reset and keeps its current value as the starting
            // maximum.
            hmdall.LastUpdated = DateTime.MinValue;
            
            for (int i = 2 ; i < _HeatmapDevices.Count; i++)
            {
                // Example: added devices updated at t1 and t2, with t2 later, leave the aggregate
                // at t2.
                if (_HeatmapDevices[i].LastUpdated > hmdall.LastUpdated)
                {
                    hmdall.LastUpdated = _HeatmapDevices[i].LastUpdated;
                } 
                if (_HeatmapDevices[i].LastPlayed > hmdall.LastPlayed)
                {
                    hmdall.LastPlayed = _HeatmapDevices[i].LastPlayed;
                }
                // Each added device's hours are folded into the all-devices entry through
                // AddHoursPlayed.
                hmdall.AddHoursPlayed(_HeatmapDevices[i]);
            }
            _HeatmapXmlLoaded = true;
        }

        public List<HeatmapDevice> HeatmapDevices { get { return _HeatmapDevices; } }

        public MapDataMouse GetMouseMap(HistoryTypes history)
        {
            if (!IsValidHistory(history)) { return null; }
            // History types rejected by IsValidHistory return null before any device is consulted.
            return _MouseMapDevices[0].GetMap(history);
        }

        public MapDataHeatmap GetHeatmap(DeviceDescriptor dd, HistoryTypes history)
        {

            if (!IsValidHistory(history)) { return null; }

            foreach (HeatmapDevice hm in _HeatmapDevices)
            {
                // The first device whose Device compares equal with == is used; later matches are
                // ignored.
                if (hm.Device == dd)
                {
                    return hm.GetMap(history);
                }
            }

            return null;
        }

        public DateTime GetLastPlayedHeatmap(DeviceDescriptor dd)
        {
            foreach (HeatmapDevice hm in _HeatmapDevices)
            {
                if (hm.Device == dd)
                {
                    return hm.LastPlayed;
                }
            }
            return DateTime.MinValue;
        }

        public double GetHoursPlayedHeatmap(DeviceDescriptor dd, HistoryTypes history)
        {
            foreach (HeatmapDevice hm in _HeatmapDevices)
            {
                if (hm.Device == dd)
                {
                    return hm.GetHoursPlayed(history);
                }
            }
            return 0.0;
        }

        public void AddHeatmapDevice(string appdir, string heatmapfolder, string heatmapcachefolder, DeviceDescriptor dd)
        {
            // Needs Game to be set, since its GeneratedStatsFileName names the files; a null
            // result from the factory is silently skipped.
            HeatmapDevice hd = HeatmapDevice.GenerateHeatmapDevice(appdir, heatmapfolder, heatmapcachefolder, _Game.GeneratedStatsFileName, dd);
            if (hd != null) { _HeatmapDevices.Add(hd); }
        }
        public static bool IsValidHistory(HistoryTypes history)
        {
            // Only these four history types are accepted, so GetMouseMap and GetHeatmap return
            // null for any other.
            return history == HistoryTypes.LastSession ||
                history == HistoryTypes.ThisWeek ||
                history == HistoryTypes.AllTime ||
                history == HistoryTypes.Today;
        }
    }
}
