/*
 * Works out the application's base directory and a data folder beneath it once, in the static
 * constructor, and returns those paths through getters. A static constructor runs before any
 * getter, so callers never see the empty initial field values. The paths are only combined
 * strings; nothing here creates or checks folders on disk.
 */
using System;

using Ixtelin.DataTracking.Common.Utils;
using System.IO;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.Common
{
    public static class DataFolderManager
    {

        static private String _AppFolder = "";
        static private String _DataFolder = "";
        static private String _CacheFolder = "";
        static private String _LocalFolder = "";
        static private String _OfflineFolder = "";

        static DataFolderManager()
        {
            String tempAppFolder = AppDomain.CurrentDomain.BaseDirectory;
            _AppFolder = tempAppFolder;

            // The cache, local and offline folders are built from _DataFolder, so all three sit
            // inside it.
            _DataFolder = Path.Combine(tempAppFolder, FileDefinitions.DATAFOLDERNAME);
            _CacheFolder = Path.Combine(_DataFolder, FileDefinitions.CACHEFOLDERNAME);
            _LocalFolder = Path.Combine(_DataFolder, FileDefinitions.LOCALFOLDERNAME);
            _OfflineFolder = Path.Combine(_DataFolder, FileDefinitions.OFFLINEFOLDERNAME);
        }

        static public String GetDataFolder()
        {
            return _DataFolder;
        }
        static public String GetCacheFolder()
        {
            return _CacheFolder;
        }
        static public String GetLocalFolder()
        {
            return _LocalFolder;
        }
        static public String GetOfflineFolder()
        {
            return _OfflineFolder;
        }

        static public String GetAppFolder()
        {
            return _AppFolder;
        }
    }
}
