/*
 * Writes stats history files in the XML shape the tracker reads, then checks parsing, per-period
 * totals, summing across games, rejection of incomplete files, the XML helpers and how folder and
 * file names are built. Period builds one history block, and WriteStats assembles a whole
 * application file whose counts grow with a scale factor. Two games at scales 1 and 2 therefore
 * give predictable sums. Each test gets its own temp folder, created in the constructor and
 * removed in Dispose.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Xunit;

namespace Program.Tests.DataTracking
{
    public class StatsAndFilesTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "dt_" + Guid.NewGuid().ToString("N"));

        public StatsAndFilesTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        // one history period as 004's XMLStatsWriter writes it
        static XElement Period(string name, int hours, int button1, int button8, int keyA, int dkm1)
        {
            // Each block holds hours, buttons 0x01 and 0x08, one key, one DKM entry, X and Y mouse
            // distance plus wheel, and profile, macro and keymap counts. The rejection test strips
            // <Profiles> and <MouseDistance> from these blocks.
            return new XElement(name,
                new XElement("TotalHours", hours), new XElement("TotalGames", 1),
                new XElement("ButtonList", new XElement("Button", new XAttribute("id", "0x01"), button1), new XElement("Button", new XAttribute("id", "0x08"), button8)),
                new XElement("KeyList", new XElement("Key", new XAttribute("id", "070004"), keyA)),
                new XElement("DKMList", new XElement("DKM", new XAttribute("id", "0x01"), dkm1)),
                new XElement("MouseDistance", new XElement("TotalDistanceX", "1.5"), new XElement("TotalDistanceY", "2.5"), new XElement("WheelRotation", 3)),
                new XElement("KeysDistance", "0.25"), new XElement("Profiles", 2), new XElement("Macros", 1), new XElement("Keymaps", 0));
        }

        string WriteStats(string name, int scale)
        {
            string path = Path.Combine(_dir, name + ".xml");
            // Scale multiplies the button 0x01, key and DKM counts, so the second game doubles the
            // first. The month blocks carry hours 1, 2, 4 and 8, so every multi-month total is a
            // distinct sum.
            new XDocument(new XElement("Application",
                new XElement("GUID", "00000000-0000-0000-0000-000000000001"), new XElement("ApplicationName", name),
                new XElement("LastUpdate", "2024-05-06 07:08:09"), new XElement("LastPlayed", "2024-05-06 07:00:00"),
                Period("LastSession", 1, 5 * scale, 100, 3 * scale, scale), Period("Today", 2, 10 * scale, 100, 4 * scale, scale),
                Period("ThisWeek", 3, 20 * scale, 0, 8 * scale, scale), Period("AllTime", 9, 90 * scale, 0, 40 * scale, scale),
                new XElement("Months", Period("Month1", 1, 1, 0, 1, 0), Period("Month2", 2, 1, 0, 1, 0), Period("Month3", 4, 1, 0, 1, 0),
                    Period("Month4", 8, 1, 0, 1, 0)))).Save(path);
            return path;
        }

        [Fact]
        public void StatsHistoryFileIsReadAndAggregatedPerPeriod()
        {
            DeviceStats one = DeviceStats.Load(WriteStats("GameOne", 1));
            DeviceStats two = DeviceStats.Load(WriteStats("GameTwo", 2));

            Assert.Equal(10, one.StatsHistory[HistoryTypes.Today].Clicks);          // button 8 is no click
            Assert.Equal(5, one.StatsHistory[HistoryTypes.Today].Keystrokes);       // keys + DKM
            // Distance adds X and Y: 1.5 + 2.5 = 4.0.
            Assert.Equal(4.0, one.StatsHistory[HistoryTypes.Today].MouseDistanceValue);
            Assert.Equal(7.0, one.StatsHistory[HistoryTypes.Last3Months].TotalHours); // Month1..3
            // Six months adds Month4 as well: 1 + 2 + 4 + 8 = 15.
            Assert.Equal(15.0, one.StatsHistory[HistoryTypes.Last6Months].TotalHours);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), one.LastUpdated);
            Assert.Equal("00000000-0000-0000-0000-000000000001", one.GameGuid);

            DeviceStats all = new DeviceStats();                                    // "All games", as 001 builds it
            all.AddStats(one);
            all.AddStats(two);
            // Clicks are summed per game: today gives 10 from the first file plus 20 from the
            // second, and all time gives 90 + 180 = 270.
            Assert.Equal(30, all.StatsHistory[HistoryTypes.Today].Clicks);
            Assert.Equal(270, all.StatsHistory[HistoryTypes.AllTime].Clicks);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), all.LastUpdated);
            Assert.Empty(all.StatsHistory[HistoryTypes.LastSession].ButtonList);    // last session is never summed

            // Loading a single period reads only that block. The second game's week has button
            // 0x01 at 20 × 2 = 40 clicks, a key count of 16 plus DKM 2 = 18 keystrokes, and 2
            // profile switches.
            DeviceStats week = DeviceStats.Load(Path.Combine(_dir, "GameTwo.xml"), XmlDefinitions.THISWEEK);
            Assert.Equal(40, week.Clicks);
            Assert.Equal(18, week.Keystrokes);
            Assert.Equal(2, week.ProfileSwitches);
        }

        [Fact]
        public void StatsFilesThatCannotBeReadGiveNull()
        {
            string path = WriteStats("Broken", 1);
            XDocument doc = XDocument.Load(path);
            // Two different faults are injected so that each Load overload meets one: the
            // single-period read hits the missing <Profiles>, and the full read hits the missing
            // <MouseDistance>.
            doc.Root.Element("Today").Element("Profiles").Remove();
            doc.Root.Element("ThisWeek").Element("MouseDistance").Remove();
            doc.Save(path);

            Assert.Null(DeviceStats.Load(path, XmlDefinitions.TODAY));   // period without <Profiles>
            Assert.Null(DeviceStats.Load(path));                         // a period without <MouseDistance> rejects the file
            Assert.Null(DeviceStats.Load(Path.Combine(_dir, "missing.xml")));
        }

        [Fact]
        public void XmlHelpersReadValuesAndSafeSaveReplacesTheFile()
        {
            string path = WriteStats("Game", 1);
            XDocument doc = XDocumentSafe.Load(path);
            // The element path is given as parent name, then child name; a missing parent gives
            // null instead of throwing.
            Assert.Equal("9", Parser.GetElementValue(doc, XmlDefinitions.ALLTIME, XmlDefinitions.TOTALHOURS));
            Assert.Equal("Game", Parser.GetElementValue(doc, XmlDefinitions.APPLICATIONNAME));
            Assert.Null(Parser.GetElementValue(doc, "Nothing", XmlDefinitions.TOTALHOURS));
            Assert.Equal(XmlDefinitions.THISWEEK, Parser.HistoryToXmlString(HistoryTypes.ThisWeek));
            Assert.True(Parser.IsValidStatsXML(path));

            doc.Root.Element(XmlDefinitions.APPLICATIONNAME).Value = "Renamed";
            // After SafeSave the renamed value must read back, and no .tmp file may remain beside
            // the target.
            Assert.True(doc.SafeSave(path));
            Assert.Equal("Renamed", Parser.GetElementValue(XDocument.Load(path), XmlDefinitions.APPLICATIONNAME));
            Assert.False(File.Exists(Path.ChangeExtension(path, "tmp")));

            // An unclosed root makes the document invalid, so both checks must return false.
            File.WriteAllText(path, "<Application><Today/>");
            Assert.False(Parser.VerifyXML(path));
            Assert.False(Parser.IsValidStatsXML(path));
            // Each converter takes a fallback that is returned when parsing fails, which is why
            // the date read gives back DateTime.MinValue.
            Assert.Equal(1.5, SafeConverter.ToDouble("1.5", -1));
            Assert.Equal(DateTime.MinValue, "not a date".ToDateTime(DateTime.MinValue));
        }

        [Fact]
        public void FolderLayoutAndFileNamesFollowTheUserAndHistory()
        {
            AnalyticsSettings.Initialize();            // as 009 does first; no registry here: no user code
            try
            {
                // With no user code, the expected paths sit under Local and Offline/All in the
                // Data folder beside the running assembly.
                new UserManager().Refresh();
                string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
                Assert.Equal(data, DataFolderManager.GetDataFolder());
                Assert.Equal(Path.Combine(data, "Local", "Stats"), UserManager.GetStatsFolder());
                Assert.Equal(Path.Combine(data, "Local", "Heatmaps"), UserManager.GetHeatMapsFolder());
                Assert.Equal(Path.Combine(data, "Offline", "All", "Game", "Settings"), UserManager.GetGameSettingsFolder());
                Assert.Equal(Path.Combine(data, "Offline", "All", "Game", "Background", "Doom.png"), SafeFileName.GenerateCustomBackgroundFilename("Doom"));
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Devices"), ResourcesManager.GetResourcesDevicesFolder());
            }
            finally
            {
                AnalyticsSettings.Deinitialize();
            }

            // Characters not allowed in file names, here the colon, quotes and question mark, are
            // dropped and the rest is kept.
            Assert.Equal("Half-Life 2 Ep1", SafeFileName.GenerateSafeFilename("Half-Life: 2 \"Ep1\"?"));
            // Target names add a history suffix before the extension: ThisWeek gives _week, while
            // None adds nothing.
            Assert.Equal(Path.Combine("maps", "Doom_week.dat"), SafeFileName.GenerateTargetFilename("maps", "Doom", FileDefinitions.DATABINARYSUFFIX, HistoryTypes.ThisWeek));
            Assert.Equal(Path.Combine("maps", "Doom.png"), SafeFileName.GenerateTargetFilename("maps", "Doom", FileDefinitions.IMAGESUFFIX, HistoryTypes.None));
            // History names swap the .xml extension for .dat and add the suffix, with AllTime
            // giving _allTime.
            Assert.Equal(Path.Combine("maps", "Doom_allTime.dat"), SafeFileName.GenerateHistoryFilename(Path.Combine("maps", "Doom.xml"), HistoryTypes.AllTime));
            // The lowercase _lastsession suffix maps to LastSession; a name with no known suffix
            // gives None.
            Assert.Equal(HistoryTypes.LastSession, SafeFileName.GetFileHistoryType("Doom_lastsession.dat"));
            Assert.Equal(HistoryTypes.None, SafeFileName.GetFileHistoryType("game.dat"));
            Assert.Equal("Doom", SafeFileName.GetFileNameWithoutHistory("Doom_today.dat"));
            // With no history suffix, only the extension is removed.
            Assert.Equal("abcde", SafeFileName.GetFileNameWithoutHistory("abcde.dat"));
        }
    }
}
