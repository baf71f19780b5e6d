/*
 * Loads a mouse map file, stored as a binary-serialized two-dimensional UInt32 array, and turns
 * every nonzero cell into a MapPoint holding its x index, y index and count. Load records the
 * file's last-write time in the inherited _DataTimeStamp before it reads the file. ShouldReload
 * compares the file's current write time against that stored value, so a caller can poll
 * ShouldReload and then call Reload, which empties Points before loading again. If deserialization
 * fails, the failure is logged and Points ends up empty, yet Load still returns true. Load returns
 * false only for a missing file or for a failure outside the deserialization step.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Ixtelin.DataTracking.Logs;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Ixtelin.DataTracking.Common
{
    public class MapDataMouse : MapData
    {

        #region Properties
        protected List<MapPoint> _Points = new List<MapPoint>();
        #endregion Properties

        public MapDataMouse()
        {
        }

        /// <summary>
        /// Returns true only when the file exists and its write time differs from the one stored by
        /// the last Load. A missing file gives false, which leaves the current points in place.
        /// </summary>
        public bool ShouldReload()
        {
            if (!File.Exists(_DataFilePath))
                return false;

            DateTime filetime = File.GetLastWriteTime(_DataFilePath);
            if (filetime != _DataTimeStamp)
                return true;

            return false;

        }
        /// <summary>
        /// Returns the live list. Clear empties this same list, but Load replaces it with a new
        /// one, so a reference taken before a Load keeps the old points.
        /// </summary>
        public List<MapPoint> Points
        {
            get
            {
                return _Points;
            }
        }

        #region Method
        public virtual void Clear()
        {
            _Points.Clear();
        }

        public virtual bool Load()
        {
            try
            {
                
                if (!File.Exists(_DataFilePath))
                    return false;

                // The time is stored before reading, so a failed deserialization still counts as
                // loaded for ShouldReload. Only the outer catch resets the value.
                _DataTimeStamp = File.GetLastWriteTime(_DataFilePath);

                FileStream fs = new FileStream(_DataFilePath, FileMode.Open, FileAccess.Read);
                UInt32[,] data = null;
                try
                {
                    BinaryFormatter binFmt = new BinaryFormatter();
                    // The binder accepts only the UInt32[,] type name. Any other type in the
                    // stream throws, the inner catch logs it, and data stays null.
                    binFmt.Binder = new MapDataBinder();
                    data = (UInt32[,])binFmt.Deserialize(fs);
                }
                catch (Exception e)
                {
                    ZallaRio.WriteLine("FAILED: MapDataMouse Load failed: " + e.Message);

                }
                finally
                {
                    fs.Close();
                }

                // load the list of map points
                _Points = new List<MapPoint>();

                if (data != null)
                {
                    int nX = data.GetLength(0);
                    int nY = data.GetLength(1);

                    // Cells are scanned in x-major order. Example: a 2x3 array whose only nonzero
                    // cells are [0,2]=5 and [1,0]=1 yields two points, (0,2,5) followed by
                    // (1,0,1).
                    for (Int32 x = 0; x < nX; x++)
                    {
                        for (Int32 y = 0; y < nY; y++)
                        {
                            // Cells with a count of zero produce no point.
                            if (data[x, y] >= 1)
                                _Points.Add(new MapPoint(x, y, data[x, y]));
                        }
                    }
                }

            }
            catch (Exception)
            {
                ZallaRio.WriteLine("MapDataMouse Load2 failed");
                // MinValue differs from the write time of an existing file, so the next
                // ShouldReload call returns true if the file is present.
                _DataTimeStamp = DateTime.MinValue;
                return false;
            }
            return true;
        }

        public virtual void Save(string filepath)
        {
        }

        /// <summary>
        /// Clear runs first, so a failed Load leaves Points empty rather than stale.
        /// </summary>
        public virtual bool Reload()
        {
            Clear();
            return Load();
        }
        #endregion Method

        // only a plain array of counters may be read from a map file
        private sealed class MapDataBinder : SerializationBinder
        {
            /// <summary>
            /// Only the type name is compared; the assembly name is ignored.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(UInt32[,]).FullName)
                    return typeof(UInt32[,]);

                throw new SerializationException("Unexpected type in map data: " + typeName);
            }
        }
    }
}
