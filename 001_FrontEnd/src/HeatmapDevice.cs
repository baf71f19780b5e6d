using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;
using System.IO;

namespace Ixtelin.DataTracking.FrontEnd
{
  public class HeatmapDevice : MapDeviceBase<MapDataHeatmap>
  {
    Dictionary<HistoryTypes, double> _HoursPlayedPerHistoryHeatmap = new Dictionary<HistoryTypes, double>();
    DateTime _LastUpdated = DateTime.MinValue;
    DateTime _LastPlayed = DateTime.MinValue;

    public HeatmapDevice(string appdir, string mapfolderpath, string cachefolderpath, string safefilename)
    {
      GeneratePaths(appdir, mapfolderpath, cachefolderpath, safefilename);
      // Every supported history gets a zero entry here, because AddHoursPlayed uses += on each key
      // and would throw on a missing one.
      InitializeHoursPlayedHistory();
    }

    void InitializeHoursPlayedHistory()
    {
      foreach (var history in SUPPORTEDHISTORY)
      {
        _HoursPlayedPerHistoryHeatmap.Add(history, 0);
      }
    }

    protected override void GeneratePaths(string appdir, string mapfolderpath, string cachefolderpath, string safefilename)
    {
      base.GeneratePaths(appdir, mapfolderpath, cachefolderpath, safefilename);

      if (Device != DeviceDescriptor.GetOtherDevicesDescriptor())
      {
        GameXmlPath = Path.Combine(mapfolderpath, safefilename + ".xml");
      }

    }

    public static HeatmapDevice GenerateHeatmapDeviceAllDevices(string appdir, string mapfolderpath, string cachefolderpath, string gamefilename)
    {
      // The aggregate file name fills the edition and layout slots with 0.
      var safefilename = string.Format(FileDefinitions.MAPDATAPATHFORMAT_ALL, FileDefinitions.ALLDEVICES, 0, 0, gamefilename);
      var hm = new HeatmapDevice(appdir, mapfolderpath, cachefolderpath, safefilename);
      hm.Device = DeviceDescriptor.GetAllDevicesDescriptor();
      return hm;
    }

    public static HeatmapDevice GenerateHeatmapDeviceOtherDevices(string appdir, string mapfolderpath, string cachefolderpath, string gamefilename)
    {
      var safefilename = string.Format(FileDefinitions.MAPDATAPATHFORMAT_OTHER, FileDefinitions.OTHERDEVICES, 0, 0, gamefilename);
      var hm = new HeatmapDevice(appdir, mapfolderpath, cachefolderpath, safefilename);
      hm.Device = DeviceDescriptor.GetOtherDevicesDescriptor();
      return hm;
    }

    public static HeatmapDevice GenerateHeatmapDevice(string appdir, string mapfolderpath, string cachefolderpath, string gamefilename, DeviceDescriptor dd)
    {
      var safefilename = string.Format(FileDefinitions.MAPDATAPATHFORMAT_DEVICES, dd.HomeDirectory, dd.EditionID, dd.KeyboardLayout, gamefilename);
      var hm = new HeatmapDevice(appdir, mapfolderpath, cachefolderpath, safefilename);
      hm.Device = dd;
      return hm;
    }

    public DateTime LastUpdated
    {
      get { return _LastUpdated; }
      set { _LastUpdated = value; }
    }

    public DateTime LastPlayed
    {
      get { return _LastPlayed; }
      set { _LastPlayed = value; }
    }

    public string GameXmlPath { get;set; }
    public void LoadMapXml()
    {
      // Any load error is logged and swallowed, so fields read before the failure keep their new
      // values.
      try
      {
        // GameXmlPath stays unset for the other-devices descriptor, so that case returns quietly
        // without logging.
        if (String.IsNullOrEmpty(GameXmlPath))
          return;

        if (!File.Exists(GameXmlPath))
        {
          ZallaRio.WriteLine("File not found: " + GameXmlPath);
          return;
        }

        ZallaRio.WriteLine("Loading file: " + GameXmlPath);
        var xdoc = XDocument.Load(GameXmlPath);
        if (xdoc != null)
        {
          var ts = Parser.GetElementValue(xdoc, XmlDefinitions.TIMESTAMP);
          // A missing or unparsable timestamp becomes DateTime.MinValue rather than keeping the
          // previous value.
          _LastUpdated = (ts == null) ? DateTime.MinValue : SafeConverter.ToDateTime(ts, DateTime.MinValue);
          ts = Parser.GetElementValue(xdoc, XmlDefinitions.LASTPLAYED);
          _LastPlayed = (ts == null) ? DateTime.MinValue : SafeConverter.ToDateTime(ts, DateTime.MinValue);

          foreach (var history in SUPPORTEDHISTORY)
          {
            ts = Parser.GetElementValue(xdoc, Parser.HistoryToXmlString(history), XmlDefinitions.TOTALHOURS);
            // A missing or unparsable total overwrites the history with 0, so earlier totals are
            // not kept.
            _HoursPlayedPerHistoryHeatmap[history] = (ts == null) ? 0 : SafeConverter.ToDouble(ts, 0);
          }
        }
        ZallaRio.WriteLine("Successfully loaded file: " + GameXmlPath);
      }
      catch (Exception oEx)
      {
        ZallaRio.WriteLine("ERROR: LoadMapXml (heatmap) failed: " + oEx.Message);
      }
    }

    public void LoadMapXmlOtherDevices()
    {
    }

    public double GetHoursPlayed(HistoryTypes history)
    {
      // Histories outside SUPPORTEDHISTORY report 0 hours.
      if (_HoursPlayedPerHistoryHeatmap.ContainsKey(history))
        return _HoursPlayedPerHistoryHeatmap[history];
      return 0;
    }

    /// <summary>
    /// Sums per history, e.g. 2.5 + 1.5 gives 4.0; LastUpdated and LastPlayed are not merged. Both
    /// devices hold every supported key from construction.
    /// </summary>
    public void AddHoursPlayed(HeatmapDevice hd)
    {
      foreach (var history in SUPPORTEDHISTORY)
      {
        _HoursPlayedPerHistoryHeatmap[history] += hd._HoursPlayedPerHistoryHeatmap[history];
      }
    }
  }
}
