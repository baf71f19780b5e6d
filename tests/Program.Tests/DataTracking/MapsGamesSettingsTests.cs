/*
 * Checks that on-disk data for a game loads back correctly. BinaryFormatter grids become heatmap
 * and mouse points, per-game UI settings survive a save and a reload, the app preference file
 * keeps its units, and registry-backed settings return defaults when nothing is stored. Each test
 * instance creates a GUID-named temp folder in its constructor and deletes it in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Xunit;

namespace Program.Tests.DataTracking
{
    public class MapsGamesSettingsTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "dt_" + Guid.NewGuid().ToString("N"));

        public MapsGamesSettingsTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        // the grids are written by 006 with BinaryFormatter
        string WriteGrid(string name, object grid)
        {
            // Writes the grid into the test folder with BinaryFormatter, the format the map
            // loaders read, and returns the full path to hand to them.
            string path = Path.Combine(_dir, name);
            using (FileStream fs = File.Create(path))
            {
                new BinaryFormatter().Serialize(fs, grid);
            }
            return path;
        }

        [Fact]
        public void HeatmapAndMouseMapGridsLoadTheirPoints()
        {
            // Only the two nonzero cells should become points, in row-major order with the first
            // index as X and the second as Y: [1,2]=5 and [3,0]=9 give "1,2,5" and "3,0,9".
            int[,] heat = new int[4, 3];
            heat[1, 2] = 5;
            heat[3, 0] = 9;
            MapDataHeatmap heatmap = new MapDataHeatmap();
            heatmap.Load(WriteGrid("heat.dat", heat), "heat.png");
            Assert.Equal(new[] { "1,2,5", "3,0,9" }, heatmap.HeatPoints.Select(p => p.X + "," + p.Y + "," + p.Heat));
            Assert.Equal("heat.png", heatmap.CachePath);
            // Reload reads the same path again and must still give two points, so the earlier
            // points are not kept alongside the new ones.
            Assert.True(heatmap.Reload());
            Assert.Equal(2, heatmap.HeatPoints.Count);

            uint[,] moves = new uint[5, 5];
            moves[0, 4] = 2;
            moves[2, 2] = 7;
            MapDataMouse mouse = new MapDataMouse { DataFilePath = WriteGrid("mouse_today.dat", moves) };
            Assert.True(mouse.Load());
            Assert.Equal(new[] { "0,4,2", "2,2,7" }, mouse.Points.Select(p => p.X + "," + p.Y + "," + p.Value));

            // A missing file makes Load return false rather than throw.
            Assert.False(new MapDataMouse { DataFilePath = Path.Combine(_dir, "none.dat") }.Load());
        }

        [Fact]
        public void GameSettingsAndIdentityFollowTheGame()
        {
            GameItem game = new GameItem("Doom: Eternal", "0a0b0c0d-0000-0000-0000-000000000001");
            // The colon is dropped from the title to form the stats file name.
            Assert.Equal("Doom Eternal", game.GeneratedStatsFileName);
            Assert.Equal(new Guid("0a0b0c0d-0000-0000-0000-000000000001"), game.GameId.EntryGuid);
            // Identity compares names regardless of case and ignores the Guid, so an empty Guid
            // still matches; a different name does not.
            Assert.True(game.GameId.Equals(new GameIdentifier("DOOM: ETERNAL", Guid.Empty)));
            Assert.False(game.GameId.Equals(new GameIdentifier("Doom", Guid.Empty)));
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Game", "Avatar", "Doom Eternal.png"), game.DefaultAvatarPath);
            Assert.False(game.IsDefaultAvatarAvailable);

            game.GameUiSettingsPath = Path.Combine(_dir, "Doom Eternal.xml");
            game.LoadSettings();                                                    // no file yet: defaults
            Assert.Equal(0.7, game.GameSettings.HeatmapOpacity);
            game.GameSettings.HeatmapOpacity = 0.4;
            game.GameSettings.cropRect.width = 500;
            game.SaveSettings();

            // A second item built with an empty Guid string reads the same file, so the settings
            // follow the path rather than the Guid. The untouched crop height keeps its default of
            // 212.
            GameItem again = new GameItem("Doom: Eternal", "");
            again.GameUiSettingsPath = game.GameUiSettingsPath;
            again.LoadSettings();
            Assert.Equal(0.4, again.GameSettings.HeatmapOpacity);
            Assert.Equal(500, again.GameSettings.cropRect.width);
            Assert.Equal(212, again.GameSettings.cropRect.height);

            // Truncated XML with a non-numeric opacity must not throw; Load returns defaults, so
            // the opacity is 0.7 again.
            File.WriteAllText(game.GameUiSettingsPath, "<GameUiSettings><heatmapopacity>x</heatmapopacity>");
            Assert.Equal(0.7, GameSettings.Load(game.GameUiSettingsPath).HeatmapOpacity);
        }

        [Fact]
        public void AppPreferenceFileKeepsTheUnits()
        {
            string path = Path.Combine(_dir, FileDefinitions.APPUSERSETTINGSXMLRELATIVEPATH);
            Assert.True(new ZenmeMexSettings { Units = MetricsType.Imperial }.Save(path));
            Assert.Equal(MetricsType.Imperial, ZenmeMexSettings.Load(path).Units);
            // A missing preference file gives null, not a default object, so callers must check
            // for it.
            Assert.Null(ZenmeMexSettings.Load(Path.Combine(_dir, "none.xml")));
        }

        [Fact]
        public void RegistrySettingsFallBackToDefaultsWhereThereIsNoRegistry()
        {
            // With no registry values present, the plain read gives an empty string, the language
            // read gives 1033 and the write reports false.
            RegistryManager rm = new RegistryManager();
            Assert.Equal("", rm.GetSettings(RegistryDefinitions.ENABLEDVALUE));
            Assert.Equal(1033, rm.GetSynapseLanguageValue());
            Assert.False(RegistryManager.WriteAnalyticsSettings(RegistryDefinitions.DELETEDGAME, "Doom"));

            AnalyticsSettings.Initialize();
            // Initialize sets up shared static state, so Deinitialize runs in finally to reset it
            // for later tests even when an assert fails.
            try
            {
                Assert.False(AnalyticsSettings.IsAnalyticsEnabled());
                Assert.Equal(MeasurementSystemType.Unknown, AnalyticsSettings.GetMeasurementSystem());
                Assert.Equal("", AnalyticsSettings.GetCurrentUserCode());
                GameItem all = GameItem.GetGameItemForAllGames();
                Assert.True(all.IsAllGames);
                Assert.Equal("ALL GAMES", all.DisplayName);
                Assert.Equal("", all.UserAvatarForAllGames);
            }
            finally
            {
                AnalyticsSettings.Deinitialize();
            }
        }
    }
}
