/*
 * Base class for devices that hold one map data object per history period, keyed by HistoryTypes.
 * Subclasses call GeneratePaths once, which creates each entry with its binary data file path and
 * its cached image path. GetMap then returns that entry, or null for a period that has none.
 */
using System.Collections.Generic;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.FrontEnd
{
  public abstract class MapDeviceBase<TMapData> where TMapData : MapData, new()
  {
    public DeviceDescriptor Device;
    protected Dictionary<HistoryTypes, TMapData> _Maps = new Dictionary<HistoryTypes, TMapData>();

    public MapDeviceBase()
    {
    }
    
    public TMapData GetMap(HistoryTypes history)
    {
      if (_Maps.ContainsKey(history))
        return _Maps[history];
      return null;
    }

    protected virtual void GeneratePaths(string appdir, string mapfolderpath, string cachefolderpath, string safefilename)
    {
      foreach (var history in SUPPORTEDHISTORY)
      {
        var md = new TMapData();
        md.DataFilePath = SafeFileName.GenerateTargetFilename(mapfolderpath, safefilename, FileDefinitions.DATABINARYSUFFIX, history);
        md.CachePath = SafeFileName.GenerateTargetFilename(cachefolderpath, safefilename, FileDefinitions.IMAGESUFFIX, history);
        // Calling GeneratePaths twice throws, since Add rejects a history key that is already
        // present.
        _Maps.Add(history, md);
      }
    }
    public static HistoryTypes[] SUPPORTEDHISTORY = new HistoryTypes[] { HistoryTypes.LastSession, HistoryTypes.Today, HistoryTypes.ThisWeek, HistoryTypes.AllTime };
    /// <summary>
    /// Holds the same periods without LastSession; GeneratePaths does not use this array.
    /// </summary>
    public static HistoryTypes[] SUPPORTEDHISTORY_ALLGAMES = new HistoryTypes[] { HistoryTypes.Today, HistoryTypes.ThisWeek, HistoryTypes.AllTime };
  }
}
