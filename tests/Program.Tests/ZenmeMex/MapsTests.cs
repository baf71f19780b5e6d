using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Ixtelin.DataTracking.Common;
using Xunit;
using ZenmeMex;

namespace Program.Tests.ZenmeMex
{
    /// <summary>
    /// The click heatmap's own logic that runs without WPF: heat intensities, placing screen points on the map
    /// bitmap, merging the maps of several devices or games, and the check that a cached map image is stale.
    /// </summary>
    public class MapsTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "zmx_" + Guid.NewGuid().ToString("N"));

        public MapsTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        // a device's click grid, as 006 writes it (BinaryFormatter int[x, y])
        string WriteGrid(string name, int[,] grid, DateTime time)
        {
            string path = Path.Combine(_dir, name);
            using (FileStream fs = File.Create(path))
            {
                new BinaryFormatter().Serialize(fs, grid);
            }
            // Set after the stream is closed, so the final flush cannot overwrite the time.
            File.SetLastWriteTime(path, time);
            return path;
        }

        [Fact]
        public void HeatPoint_Intensity_IsShareOfHottestRoundedUpToTenPercent()
        {
            Func<int, int, byte> intensity = (heat, hottest) =>
            {
                HeatPoint p = new HeatPoint(0, 0, heat);
                HeatPoint.ComputeIntensity(p, hottest);
                return p.Intensity;
            };

            // Heat over hottest, rounded up to a whole 10 percent, then scaled to 255. For
            // example, 45/100 gives 50%, 127.5, then 128; 1/1000 gives 0.1%, then 10%, 25.5, then
            // 26.
            Assert.Equal(255, intensity(100, 100));
            Assert.Equal(128, intensity(45, 100));
            Assert.Equal(26, intensity(1, 1000));
        }

        [Fact]
        public void PercentHeatPoint_PlacesScreenPointOnTheMapBitmap()
        {
            HeatPoint corner = RzHeatmapGenerator.GeneratePercentHeatPoint(new MapHeatPoint(1920, 1080, 7));
            HeatPoint origin = RzHeatmapGenerator.GeneratePercentHeatPoint(new MapHeatPoint(0, 0, 3));

            // 800x480 bitmap less the 40 px heat dot
            Assert.Equal(new[] { 760, 440, 7 }, new[] { corner.X, corner.Y, corner.HeatCount });
            // The origin stays at 0,0, and the heat count is kept unchanged.
            Assert.Equal(new[] { 0, 0, 3 }, new[] { origin.X, origin.Y, origin.HeatCount });
        }

        [Fact]
        public void HeatPoints_OfSeveralDeviceMaps_MergeSamePixelAndKeepLatestTime()
        {
            // Grids are 101 wide, so column 100 lands at x 40 and column 50 at x 20.
            int[,] a = new int[101, 1];
            a[0, 0] = 2;
            a[100, 0] = 5;
            int[,] b = new int[101, 1];
            b[0, 0] = 3;
            b[50, 0] = 1;
            DateTime older = new DateTime(2020, 1, 1), newer = new DateTime(2021, 1, 1);
            List<MapDataHeatmap> maps = new List<MapDataHeatmap>
            {
                new MapDataHeatmap { DataFilePath = WriteGrid("mouse_a.dat", a, older) },
                new MapDataHeatmap { DataFilePath = WriteGrid("mouse_b.dat", b, newer) },
            };

            // what the all-devices, other-devices and all-games maps are drawn from
            MethodInfo getHeatPoints = typeof(RzHeatmapGenerator).GetMethod("GetHeatPoints", BindingFlags.NonPublic | BindingFlags.Static);
            object[] args = { maps, DateTime.MinValue };
            List<HeatPoint> points = (List<HeatPoint>)getHeatPoints.Invoke(null, args);

            // Points on the same pixel are summed (2 + 3 = 5 at 0,0). Points come out in the order
            // they are first seen: a's points first, then b's new one.
            Assert.Equal(new[] { "0,0,5", "40,0,5", "20,0,1" }, points.Select(p => p.X + "," + p.Y + "," + p.HeatCount));
            // The second argument is passed by reference and comes back as the latest data file
            // time.
            Assert.Equal(newer, (DateTime)args[1]);
        }

        [Fact]
        public void MapDirty_WhenDataIsNewerThanTheCachedImage()
        {
            string data = WriteGrid("mouse_today.dat", new int[1, 1], new DateTime(2022, 3, 4, 5, 6, 7));
            string cache = Path.Combine(_dir, "cache.png");
            // The cache's content does not matter; only its time is compared.
            File.WriteAllBytes(cache, new byte[] { 1 });
            // the generator stamps the cached image with the time of the data it was drawn from
            File.SetLastWriteTime(cache, File.GetLastWriteTime(data));
            RzHeatmapGenerator generator = new RzHeatmapGenerator();
            generator.Map = new MapDataHeatmap { DataFilePath = data, CachePath = cache };

            // Equal times count as clean; only data newer than the cache makes the map dirty.
            Assert.False(generator.IsMapDirty());

            File.SetLastWriteTime(data, new DateTime(2022, 3, 5));
            Assert.True(generator.IsMapDirty());
        }
    }
}
