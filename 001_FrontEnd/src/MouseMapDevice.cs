/*
 * Mouse map device whose constructor fills one MapDataMouse entry per SUPPORTEDHISTORY period with
 * its data file and cache image paths.
 */
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.FrontEnd
{
  public class MouseMapDevice : MapDeviceBase<MapDataMouse>
  {
    public MouseMapDevice(string appdir, string mapfolderpath, string cachefolderpath, string safefilename)
    {
      GeneratePaths(appdir, mapfolderpath, cachefolderpath, safefilename);
    }

  }
}
