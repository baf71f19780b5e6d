using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.IO;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.Common
{
    /// <summary>
    /// Base class for MapData. This class will load base parameters for map data. For example
    /// all maps will need the last update time in which the source file was last edited. Each map
    /// will have a cache path which the rz desktop app will store it's generated cache image.
    /// </summary>
    public class MapData
    {
        protected String _DataFilePath = "";
        /// <summary>
        /// the path to the filepath the data is being loaded in from.
        /// </summary>
        public String DataFilePath
        {
            get
            {
                return _DataFilePath;
            }
            set
            {
                _DataFilePath = value;
            }
        }

        protected String _CachePath = "";
        /// <summary>
        /// contains the path to the cached image for the monitor. the actual image
        /// rendering in PMD will cache the result so it doesnt have to parse and 
        /// regenerate the image everytime the monitor switches to this map. however
        /// whenever we have a file update we would regenerate the cache.
        /// </summary>
        public String CachePath
        {
            get
            {
                return _CachePath;
            }
            set
            {
                _CachePath = value;
            }
        }
        protected DateTime _DataTimeStamp = DateTime.MinValue;
        /// <summary>
        /// contains the last time the file was last updated. a modification of
        /// this value means we need to regenerate the cached image.
        /// </summary>
        public DateTime DataTimeStamp
        {
            get
            {
                return _DataTimeStamp;
            }
            set
            {
                _DataTimeStamp = value;
            }
        }
    }

    /// <summary>
    /// Only lets the heatmap grid type through when reading heatmap data files.
    /// </summary>
    internal sealed class HeatmapDataBinder : SerializationBinder
    {
        /// <summary>
        /// Only int[,] and int bind. Any other type throws SerializationException, including a name
        /// Type.GetType cannot resolve, which comes back null. Load's inner catch logs that throw
        /// and leaves the grid null.
        /// </summary>
        public override Type BindToType(String assemblyName, String typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == typeof(int[,]) || type == typeof(int))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in heatmap data: " + typeName);
        }
    }

    /// <summary>
    /// inheriting to a heatmap specific object as each map type will have different
    /// work that it will do. or map to their own view object.
    /// </summary>
    public class MapDataHeatmap : MapData
    {
        /// <summary>
        /// Points are only ever appended. Load adds to whatever is already in the list, and only
        /// Reload and Clear empty it.
        /// </summary>
        private String _ApplicationName = "";
        private List<MapHeatPoint> _HeatPoints = new List<MapHeatPoint>();

        public MapDataHeatmap()
        {
            
        }
        public String ApplicationName
        {
            get
            {
                return _ApplicationName;
            }
            set
            {
                _ApplicationName = value;
            }
        }

        public void Load(String filepath, String cachepath)
        {

            try
            {
                // The bool result of Load is ignored here. The timestamp is read again from the
                // path whether or not the file loaded.
                Load(filepath);

                _DataTimeStamp = System.IO.File.GetLastWriteTime(_DataFilePath);
            }
            catch
            {
                ZallaRio.WriteLine("MapDataHeatmap Load failed");
                _DataTimeStamp = DateTime.MinValue;
            }
            // This assignment is outside the try, so CachePath is set on success and on failure.
            _CachePath = cachepath;
        }

        private Boolean Load(String filepath)
        {
            _DataFilePath = filepath;
            
            return Load();
        }

        #region Load
        /// <summary>
        /// Returns false only when the file is missing or an exception reaches the outer catch. If
        /// deserializing fails, that is logged, no points are added, and the method still returns
        /// true.
        /// </summary>
        public virtual Boolean Load()
        {

            try
            {
                
                // A missing file leaves both the timestamp and the points as they were.
                if (!System.IO.File.Exists(_DataFilePath))
                {
                    return false;
                }

                // The timestamp is set before reading so that any later failure in the outer catch
                // can reset it to MinValue.
                _DataTimeStamp = System.IO.File.GetLastWriteTime(_DataFilePath);

                FileStream fstream = new FileStream(_DataFilePath, FileMode.Open, FileAccess.Read);
                int[,] data = null;
                try
                {
                    BinaryFormatter deserializer = new BinaryFormatter();
                    // The binder has to be set before Deserialize runs so that only the grid types
                    // are bound.
                    deserializer.Binder = new HeatmapDataBinder();
                    data = (int[,])deserializer.Deserialize(fstream);
                }
                catch (Exception)
                {
                    ZallaRio.WriteLine("FAILED: MapDataHeatmap deserialize failed: " + _DataFilePath);
                }
                finally
                {
                    // Closing in finally releases the file even when Deserialize throws.
                    fstream.Close();
                }
                Int32 rows, cols, i, j;
                if (data != null)
                {
                    rows = data.GetLength(0);
                    cols = data.GetLength(1);
                    for (i = 0; i < rows; ++i)
                    {
                        for (j = 0; j < cols; ++j)
                        {
                            // Only positive cells become points; zero and negative cells are
                            // skipped. Row index becomes x and column index becomes y. For
                            // example, {{0,5,0},{-1,0,2}} adds (0,1,5) and (1,2,2).
                            if (data[i, j] > 0)
                            {
                                this.SetHeat(i, j, data[i, j]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("FAILED: MapDataHeatmap Load failed: " + ex.Message);
                _DataTimeStamp = DateTime.MinValue;
                return false;
            }
            return true;
        }
        #endregion

        public Boolean Reload()
        {
            // This must clear first, because Load appends to the existing points.
            Clear();
            return Load();
        }
        
        /// <summary>
        /// There is no setter, so the list instance never changes and is only filled or emptied in
        /// place.
        /// </summary>
        [XmlArray("HeatPoints")]
        [XmlArrayItem("Point")]
        public List<MapHeatPoint> HeatPoints
        {
            get
            {
                return _HeatPoints;
            }
        }

        #region Set

        /// <summary>
        /// sets/updates the heat value at the given point
        /// </summary>
        public void SetHeat(int x, int y, Int32 heat)
        {
            // Each call appends a new point. Calling twice for the same x,y leaves two entries.
            MapHeatPoint newPoint = new MapHeatPoint(x, y, heat);
            _HeatPoints.Add(newPoint);
        }
        #endregion

        #region Clear
        /// <summary>
        /// clears this map and returns it to a default state.
        /// </summary>
        public void Clear()
        {
            _HeatPoints.Clear();
        }
        #endregion
    }

}
