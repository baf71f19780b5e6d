/*
 * Exercises the keyboard lighting layer model. RzChromaCoreManager loads the shipped Resources
 * tables plus a layout and a layer profile staged here. Layers are saved to XML and read back, and
 * keys are grouped under shared effects. Profile files are written and deleted, packages are
 * exported and imported, game templates are added, and the XML value converters are checked. The
 * constructor points the static PathDefines.ApplicationDataPath at a temp folder and stages AAA
 * (static) and BBB (spectrum) with a Tiers.xml; Dispose restores that path and the static key
 * override map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.ChromaCoreManager;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.ChromaCoreManager.Layers.Static;
using Ixtelin.ChromaCoreManager.Parser;
using Xunit;
using LEDMATRIX = Ixtelin.ChromaCoreManager.Common.KeyboardDefines.LEDMATRIX;

namespace Program.Tests.ChromaCore
{
    /// <summary>012's layer model on the shipped Resources files and a temporary Synapse data folder.</summary>
    public class LayerTests : IDisposable
    {
        const string Product = "BlackWidow Chroma";
        readonly string _data = Path.Combine(Path.GetTempPath(), "chroma_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor changes it, so Dispose can restore the process-wide value.
        /// </summary>
        readonly string _savedDataPath = PathDefines.ApplicationDataPath;
        /// <summary>
        /// The staged profile: layer files named by UUID, plus Tiers.xml.
        /// </summary>
        string Staging { get { return Path.Combine(_data, "Devices", "Staging"); } }

        public LayerTests()
        {
            PathDefines.ApplicationDataPath = _data;
            // Init selects this folder through KBInfo.ProductName and this file through
            // KBLayoutFile.
            string layouts = Path.Combine(_data, "Devices", Product, "UIXml", "Layouts");
            Directory.CreateDirectory(layouts);
            Directory.CreateDirectory(Staging);
            // The layout gives image kb.xaml and width 900. Esc has a rectangle and a kbddefid; W
            // has two points and only a mappingid, so its KBDefID reads as empty.
            File.WriteAllText(Path.Combine(layouts, "US.xml"),
                "<KEYBOARDITEM><BkFile>kb.xaml</BkFile><RECT right=\"900\" bottom=\"300\"/>" +
                "<KBDKEYLED name=\"Esc\" kbddefid=\"Escape\"><RECT left=\"10\" top=\"10\" right=\"30\" bottom=\"30\"/></KBDKEYLED>" +
                "<KBDKEYLED name=\"W\" mappingid=\"W\"><POINT x=\"1\" y=\"2\"/><POINT x=\"3\" y=\"4\"/></KBDKEYLED></KEYBOARDITEM>");
            // AAA is an enabled static layer with one key at row 2, column 3 in group 0, colour 1,
            // 2, 3.
            File.WriteAllText(Path.Combine(Staging, "AAA.xml"),
                "<RGBLayer effect=\"STATIC\" enabled=\"1\"><LayerKeys><LayerKey row=\"2\" column=\"3\" id=\"0\"/></LayerKeys>" +
                "<Groups><Group id=\"0\"><EfxStatic><Color><Red>1</Red><Green>2</Green><Blue>3</Blue></Color></EfxStatic></Group></Groups></RGBLayer>");
            // BBB is a disabled spectrum layer with one key and no groups.
            File.WriteAllText(Path.Combine(Staging, "BBB.xml"),
                "<RGBLayer effect=\"SPECTRUM\" enabled=\"0\"><LayerKeys><LayerKey row=\"0\" column=\"1\" id=\"0\"/></LayerKeys></RGBLayer>");
            // Tiers order the layers by level, lowest first, so Layers lists BBB then AAA.
            File.WriteAllText(Path.Combine(Staging, "Tiers.xml"),
                "<Tiers><Version>1.49</Version><DeviceType>Keyboard</DeviceType><PID>515</PID>" +
                "<Tier level=\"1\"><UUID>AAA</UUID></Tier><Tier level=\"0\"><UUID>BBB</UUID></Tier></Tiers>");
        }

        public void Dispose()
        {
            PathDefines.ApplicationDataPath = _savedDataPath;
            // Set only by the override test; cleared so other tests load keys unmoved.
            RzLayerFile.LedMatrixOverridesMap = null;
            Directory.Delete(_data, true);
        }

        /// <summary>
        /// LEDMATRIX keeps the column in X and the row in Y; Key takes the row first, like the
        /// LayerKey row and column attributes.
        /// </summary>
        static LEDMATRIX Key(int row, int col) { return new LEDMATRIX { X = col, Y = row }; }
        static RzKeyInfo KeyInfo(int row, int col) { return new RzKeyInfo { LedMatrix = Key(row, col) }; }
        static RzRgbItem Rgb(byte r, byte g, byte b) { return new RzRgbItem(r, g, b, false); }

        /// <summary>
        /// Settings matching the staged Tiers.xml, PID 515 and Keyboard; a false Initialize fails
        /// the test here rather than later.
        /// </summary>
        RzChromaCoreManager Init()
        {
            var manager = new RzChromaCoreManager();
            manager.KBInfo.KBLayoutID = KeyboardDefines.KBLAYOUTID.KB_LAYOUT_US;
            manager.KBInfo.KBLayoutFile = "US.xml";
            manager.KBInfo.ProductName = Product;
            manager.KBInfo.PID = "515";
            manager.KBInfo.DeviceType = "Keyboard";
            Assert.True(manager.Initialize());
            return manager;
        }

        [Fact]
        public void InitializeLoadsTheShippedKeyboardFilesAndTheStagedLayersInTierOrder()
        {
            var m = Init();

            // The 104 LEDs come from the shipped keyboard table, not the two-key layout; Esc sits
            // at row 0, column 1.
            Assert.Equal(104, m.LedMatrixMap.Count);
            Assert.Equal("Escape", m.LedMatrixMap[Key(0, 1)]);
            Assert.Equal(104, m.LedKeyPresetsMap["ALL"].Count);
            // A preset is an ordered list of cells: W at (2, 3), then A, S and D on row 3.
            Assert.Equal(new[] { Key(2, 3), Key(3, 2), Key(3, 3), Key(3, 4) }, m.LedKeyPresetsMap["WASD"]);
            // 002 shows each preset by its caption in its string table, spaces as '_'
            Assert.All(m.LedKeyPresetsMap.Keys, k => Assert.NotNull(AdvancedChromaConfigurator.Properties.Resources.ResourceManager.GetString(k.Replace(" ", "_"))));
            Assert.Equal(new[] { "MONOCHROME", "SPECTRUM_RIPPLE", "SPECTRUM_WAVE" }, m.PresetPatterns.Select(p => p.Id));
            Assert.True(File.Exists(m.LedTemplateMap["FPS"].TemplateFile));
            // The import list names the PIDs whose packages may be imported.
            Assert.Equal(new[] { "515", "521" }, m.ImportDeviceList);
            Assert.Equal("kb.xaml", m.KBInfo.KBImageFile);
            Assert.Equal(900, m.KBInfo.KBWidth);
            Assert.Equal(new[] { "Escape", "" }, m.KBInfo.KeyInfoList.Select(k => k.KBDefID));
            Assert.Equal(2, m.KBInfo.KeyInfoList[1].PointList.Count);
            // Layers follow tier level, not file name.
            Assert.Equal(new[] { "BBB", "AAA" }, m.Layers.Select(l => l.Uuid));
            var staticLayer = (RzLayerFileStatic)m.Layers[1];
            Assert.True(staticLayer.IsEnabled);
            Assert.Equal(Key(2, 3), staticLayer.Groups.Single().Keys.Single().Matrix);
            Assert.Equal(3, staticLayer.Groups[0].Color.B);
        }

        /// <summary>
        /// Gives each effect type one group with non-default values, so a round trip can be checked
        /// by equality; SpectrumCycling has no case and gets null.
        /// </summary>
        static RzLayerEffectProperties Changed(RzLayerTypes type)
        {
            switch (type)
            {
                case RzLayerTypes.Static: return new RzLayerEffectStaticProperties { Color = Rgb(10, 20, 30) };
                case RzLayerTypes.Fire:
                    return new RzLayerEffectFireProperties { Color1 = Rgb(9, 8, 7), Color2 = Rgb(6, 5, 4), Duration = 6000,
                        Start = RzTriggerTypes.Keypress, End = new EndProperty(RzEndTypes.KEYPRESS, 0) };
                case RzLayerTypes.Reactive: return new RzLayerEffectReactiveProperties { Color1 = Rgb(1, 1, 1), Duration = 500 };
                case RzLayerTypes.Breathing:
                    return new RzLayerEffectBreathingProperties { Color1 = Rgb(1, 2, 3), Color2 = Rgb(4, 5, 6), Duration = 6000,
                        Start = RzTriggerTypes.Keypress, End = new EndProperty(RzEndTypes.END_AFTER, 3) };
                case RzLayerTypes.Ripple:
                    return new RzLayerEffectRippleProperties { PatternId = "SPECTRUM_RIPPLE", Width = 120, Speed = 40, Pause = 300,
                        Start = RzTriggerTypes.Auto, End = new EndProperty(RzEndTypes.NEVER, 0) };
                case RzLayerTypes.Wave:
                    return new RzLayerEffectWaveProperties { PatternId = XMLDefines.XMLV_CUSTOM, Width = 80, Speed = 60, Pause = 10, Angle = 45,
                        Split = new RzNullableBool(true), Start = RzTriggerTypes.Keypress, End = new EndProperty(RzEndTypes.KEYPRESS, 0) };
                case RzLayerTypes.Starlight: return new RzLayerEffectStarlightProperties { PatternId = "MONOCHROME", Duration = 2100, mode = 1 };
                default: return null;
            }
        }

        [Theory]
        [InlineData(RzLayerTypes.Static)]
        [InlineData(RzLayerTypes.Fire)]
        [InlineData(RzLayerTypes.Reactive)]
        [InlineData(RzLayerTypes.Breathing)]
        [InlineData(RzLayerTypes.Ripple)]
        [InlineData(RzLayerTypes.Wave)]
        [InlineData(RzLayerTypes.Starlight)]
        [InlineData(RzLayerTypes.SpectrumCycling)]
        public void EachEffectLayerSavesAndLoadsBackItsGroupAndKeys(RzLayerTypes type)
        {
            var manager = new RzLayerEffectManager();
            RzLayerFile layer = manager.GenerateNewLayer(type);
            RzLayerEffectProperties props = Changed(type);
            // Without properties, the spectrum layer's ActiveGroup takes the key. Otherwise
            // GetGroup finds or adds the group equal to props.
            RzLayerEffectProperties group = props == null ? ((RzLayerFileSpectrum)layer).ActiveGroup : layer.GetGroup(props);
            // The wave uses the custom pattern, so its stops, red at 0 and blue at 1, must survive
            // the save.
            if (layer is RzLayerFileWave)
            {
                ((RzLayerFileWave)layer).CustomPattern.Stops.Add(new RzPatternStop(255, 0, 0, 0));
                ((RzLayerFileWave)layer).CustomPattern.Stops.Add(new RzPatternStop(0, 0, 255, 1));
            }
            group.ConsumeKey(KeyInfo(2, 3));
            layer.OrganizeGroupings();
            layer.IsEnabled = true;
            string path = Path.Combine(_data, "layer.xml");
            layer.SaveAs(path);

            XDocument doc = XDocument.Load(path);
            // The reload picks the layer class from the effect attribute that SaveAs wrote.
            RzLayerFile back = manager.GenerateNewLayer(RzConverter.ToLayerType(doc.Root.Attribute("effect").Value));
            back.Load(doc);

            Assert.Equal(type, back.LayerType);
            Assert.True(back.IsEnabled);
            // Groups is not reached through RzLayerFile, so reflection reads it from the loaded
            // class and its items are cast to the common properties type.
            var groups = ((System.Collections.IEnumerable)back.GetType().GetProperty("Groups").GetValue(back)).Cast<RzLayerEffectProperties>().ToList();
            Assert.Equal(Key(2, 3), groups.Single().Keys.Single().Matrix);
            // Equality covers the values set in Changed; the spectrum case has nothing to compare.
            Assert.True(props == null || props.Equals(groups[0]));
            if (back is RzLayerFileWave)
            {
                Assert.Equal(new[] { 0.0, 1.0 }, ((RzLayerFileWave)back).CustomPattern.Stops.Select(s => s.Stop));
            }

            // a group saved without the elements that have defaults (an older file) still loads
            string[] optional = { XMLDefines.XMLE_DURATION, XMLDefines.XMLE_WIDTH, XMLDefines.XMLE_SPEED, XMLDefines.XMLE_PAUSE,
                XMLDefines.XMLE_ANGLE, XMLDefines.XMLE_SPLIT, XMLDefines.XMLE_TRIGGER, XMLDefines.XMLE_MODE };
            // Descendants finds these elements at any depth, in groups and pattern alike; the
            // reload must still give one group holding (2, 3).
            doc.Root.Descendants().Where(e => optional.Contains(e.Name.LocalName)).Remove();
            back = manager.GenerateNewLayer(type);
            back.Load(doc);
            groups = ((System.Collections.IEnumerable)back.GetType().GetProperty("Groups").GetValue(back)).Cast<RzLayerEffectProperties>().ToList();
            Assert.Equal(Key(2, 3), groups.Single().Keys.Single().Matrix);
        }

        [Fact]
        public void LayersAreAddedCopiedAndRemoved()
        {
            var m = Init();
            RzLayerEffectManager lm = m.LayerManager;
            // A new layer is filed under Staging, named by its UUID.
            RzLayerFile added = lm.AddNewLayer(RzLayerTypes.Ripple);
            Assert.IsType<RzLayerFileRipple>(added);
            Assert.Equal(Path.Combine(Staging, added.Uuid + ".xml"), added.FilePath);

            var source = (RzLayerFileStatic)m.Layers[1];
            RzKeyInfo w = KeyInfo(2, 3);
            source.Groups[0].ConsumeKey(w);
            // A clone gets its own UUID and is dirty, so it will be written. Its groups still hold
            // the very same RzKeyInfo objects as the source.
            var copy = (RzLayerFileStatic)lm.AddNewLayer(source.Clone());
            Assert.NotEqual(source.Uuid, copy.Uuid);
            Assert.True(copy.IsDirty);
            Assert.Equal(1, copy.Groups.Single().Color.R);
            Assert.Same(w, copy.Groups[0].KeyInfoItems.Single());
            // The two staged layers, the ripple and the copy.
            Assert.Equal(4, lm.Items.Count);

            lm.IsDirty = false;
            // RemoveLayer marks the manager dirty again after it was cleared.
            lm.RemoveLayer(added);
            Assert.DoesNotContain(added, lm.Items);
            Assert.True(lm.IsDirty);
        }

        [Fact]
        public void KeysMoveBetweenEffectGroupsAndAGroupsEffectIsSaved()
        {
            var layer = new RzLayerFileStatic();
            var red = (RzLayerEffectStaticProperties)layer.GetGroup(new RzLayerEffectStaticProperties { Color = Rgb(255, 0, 0) });
            var blue = layer.GetGroup(new RzLayerEffectStaticProperties { Color = Rgb(0, 0, 255) });
            // A third group that gets no keys; the saved file below has no entry for it.
            layer.GetGroup(new RzLayerEffectStaticProperties { Color = Rgb(9, 9, 9) });
            // GetGroup returns the existing group whose effect equals the one asked for, so no
            // fourth group is made.
            Assert.Same(red, layer.GetGroup(new RzLayerEffectStaticProperties { Color = Rgb(255, 0, 0) }));
            Assert.True(layer.IsDirty);

            RzKeyInfo w = KeyInfo(2, 3), a = KeyInfo(3, 2);
            red.ConsumeKey(w);
            red.ConsumeKey(a);
            // A key belongs to one group: blue taking A removes it from red and leaves blue as A's
            // only group.
            blue.ConsumeKey(a);
            Assert.Equal(new[] { w }, red.KeyInfoItems);
            Assert.Same(blue, layer.GetGroup(a));
            Assert.Equal(new[] { blue }, a.AssociatedGroups);

            red.Color = Rgb(0, 255, 0);
            layer.OrganizeGroupings();
            string path = Path.Combine(_data, "groups.xml");
            layer.SaveAs(path);

            var saved = XDocument.Load(path).Descendants("Group")
                .Select(g => g.Attribute("id").Value + ":" + g.Descendants("Green").Single().Value + g.Descendants("Blue").Single().Value);
            // Only groups with keys are saved, numbered from 0. Red, now green, is 0 with Green
            // 255 and Blue 0; blue is 1 with 0 and 255.
            Assert.Equal(new[] { "0:2550", "1:0255" }, saved);
            var keys = XDocument.Load(path).Descendants("LayerKey").Select(k => k.Attribute("row").Value + k.Attribute("column").Value + k.Attribute("id").Value);
            // Each key is row, column, group id: W at 2, 3 in group 0 and A at 3, 2 in group 1.
            Assert.Equal(new[] { "230", "321" }, keys);
        }

        [Fact]
        public void SavingTheProfileWritesOrderAndChangedLayersAndDeletesRemovedOnes()
        {
            var m = Init();
            RzLayerEffectManager lm = m.LayerManager;
            // Layers[0] is BBB at tier 0 and Layers[1] is AAA, as Init loaded them.
            RzLayerFile spectrum = m.Layers[0], stat = m.Layers[1];
            // AAA's text is kept to show that a layer not marked dirty is not rewritten.
            string statText = File.ReadAllText(stat.FilePath);
            RzLayerFile wave = lm.AddNewLayer(RzLayerTypes.Wave);
            wave.IsDirty = true;
            lm.RemoveLayer(spectrum);

            // The list is the new profile: BBB, removed and left out, loses its file; the dirty
            // wave is written; AAA's file stays the same byte for byte.
            lm.SaveLayerProfile(new List<RzLayerFile> { wave, stat });

            Assert.False(File.Exists(Path.Combine(Staging, "BBB.xml")));
            Assert.Equal("WAVE", XDocument.Load(wave.FilePath).Root.Attribute("effect").Value);
            Assert.Equal(statText, File.ReadAllText(stat.FilePath));
            XDocument tiers = XDocument.Load(Path.Combine(Staging, "Tiers.xml"));
            Assert.Equal("515", tiers.Root.Element("PID").Value);
            // Levels run against list order: the first item, the wave, gets level 1 and the last,
            // AAA, gets level 0.
            Assert.Equal(new[] { "0:AAA", "1:" + wave.Uuid },
                tiers.Descendants("Tier").Select(t => t.Attribute("level").Value + ":" + t.Element("UUID").Value));
            Assert.False(lm.IsDirty);
        }

        [Fact]
        public void SavingAMissingOrEmptyLayerListLeavesTheProfileAlone()
        {
            var m = Init();
            string tiers = File.ReadAllText(Path.Combine(Staging, "Tiers.xml"));

            // Null and an empty list both leave the staged files and Tiers.xml as they were.
            m.LayerManager.SaveLayerProfile(null);
            m.LayerManager.SaveLayerProfile(new List<RzLayerFile>());

            Assert.True(File.Exists(Path.Combine(Staging, "AAA.xml")));
            Assert.True(File.Exists(Path.Combine(Staging, "BBB.xml")));
            Assert.Equal(tiers, File.ReadAllText(Path.Combine(Staging, "Tiers.xml")));
        }

        [Fact]
        public void ExportedLayersImportBackAsNewLayersOnlyForAMatchingDevice()
        {
            var m = Init();
            RzLayerEffectManager lm = m.LayerManager;
            string package = Path.Combine(_data, "layers.razerchroma");

            // ExportLayers writes a zip holding each layer file and Tiers.xml.
            lm.ExportLayers(package, m.Layers.ToList(), false);
            using (ZipArchive zip = ZipFile.OpenRead(package))
            {
                Assert.Equal(new[] { "AAA.xml", "BBB.xml", "Tiers.xml" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
            }

            // Imported layers are new: fresh 36-character UUIDs, dirty, filed under Staging, and
            // placed ahead of the two loaded layers in Items.
            List<RzLayerFile> imported = lm.ImportLayerFiles(package);
            Assert.Equal(new[] { RzLayerTypes.SpectrumCycling, RzLayerTypes.Static }, imported.Select(l => l.LayerType).OrderBy(t => t));
            Assert.All(imported, l => Assert.True(l.IsDirty && l.Uuid.Length == 36 && l.FilePath.StartsWith(Staging)));
            Assert.Equal(imported.OrderBy(l => l.Uuid), lm.Items.Take(2).OrderBy(l => l.Uuid));
            Assert.Equal(4, lm.Items.Count);

            m.KBInfo.DeviceType = "Mouse";
            // Import gives null and adds nothing when the package's device type differs from
            // KBInfo's, or its PID is not in ImportDeviceList.
            Assert.Null(lm.ImportLayerFiles(package));
            m.KBInfo.DeviceType = "Keyboard";
            m.ImportDeviceList.Remove("515");
            Assert.Null(lm.ImportLayerFiles(package));
            Assert.Equal(4, lm.Items.Count);

            // a package whose files stand in a folder
            m.ImportDeviceList.Add("515");
            string foldered = Path.Combine(_data, "foldered.razerchroma");
            // Rewrites each entry under a layers/ folder; import still finds both layer files
            // there.
            using (ZipArchive from = ZipFile.OpenRead(package), to = ZipFile.Open(foldered, ZipArchiveMode.Create))
            {
                foreach (ZipArchiveEntry entry in from.Entries)
                {
                    using (Stream source = entry.Open(), target = to.CreateEntry("layers/" + entry.Name).Open()) { source.CopyTo(target); }
                }
            }
            Assert.Equal(2, lm.ImportLayerFiles(foldered).Count);
        }

        [Fact]
        public void AGameTemplateIsAddedAsAStaticLayer()
        {
            var m = Init();

            // The FPS template becomes a static template layer appended after the staged ones.
            RzLayerFile layer = RzLedTemplateDeserializer.LoadTemplateFile(m.LayerManager, m.LedTemplateMap["FPS"], m.LedMatrixOverridesMap);

            var template = Assert.IsType<RzTemplateLayerFileStatic>(layer);
            Assert.Same(layer, m.Layers.Last());
            Assert.Equal("FPS", template.TemplateKey);
            Assert.True(template.IsDirty && template.IsEnabled && template.DoMatchTemplateKeysToGroup);
            Assert.Equal(Path.Combine(Staging, template.Uuid + ".xml"), template.FilePath);
            // Group 0 takes the WASD preset cells with red at 255; group 1 holds a single cell at
            // row 5, column 7.
            Assert.Equal(m.LedKeyPresetsMap["WASD"], template.Groups[0].Keys.Select(k => k.Matrix));
            Assert.Equal(255, template.Groups[0].Color.R);
            Assert.Equal(Key(5, 7), template.Groups[1].Keys.Single().Matrix);
        }

        [Fact]
        public void LayerKeysAreMovedThroughTheLayoutsKeyOverrides()
        {
            // Moves a key read at row 2, column 14 to row 3, column 13 on load.
            RzLayerFile.LedMatrixOverridesMap = new Dictionary<LEDMATRIX, LEDMATRIX> { { Key(2, 14), Key(3, 13) } };
            var layer = new RzLayerFileStatic();

            layer.Load(XDocument.Parse("<RGBLayer effect=\"STATIC\"><LayerKeys><LayerKey row=\"2\" column=\"14\" id=\"0\"/>" +
                "<LayerKey row=\"1\" column=\"1\" id=\"0\"/><LayerKey row=\"1\" column=\"2\"/></LayerKeys>" +
                "<Groups><Group id=\"0\"><EfxStatic><Color/></EfxStatic></Group></Groups></RGBLayer>"));

            // The key with no id attribute is dropped, and the moved key comes back after (1, 1).
            Assert.Equal(new[] { Key(1, 1), Key(3, 13) }, layer.Groups.Single().Keys.Select(k => k.Matrix));
        }

        [Fact]
        public void ConvertersReadXmlValuesAndFallBackToDefaults()
        {
            // Reads 0x hex, giving 31 here, and falls back to the given default on text that does
            // not parse.
            Assert.Equal(31, RzConverter.SafeStringToInt("0x1F", -1));
            Assert.Equal(-1, RzConverter.SafeStringToInt("abc", -1));
            Assert.Equal(150.5, RzConverter.SafeStringToDouble("150.5", 0));
            Assert.Equal(100, RzConverter.SafeStringToDouble("", 100));
            // Layer names match regardless of case and are written in upper case; an unknown
            // trigger name gives None.
            Assert.Equal(RzLayerTypes.SpectrumCycling, RzConverter.ToLayerType("spectrum"));
            Assert.Equal("SPECTRUM", RzConverter.ToString(RzLayerTypes.SpectrumCycling));
            Assert.Equal(RzTriggerTypes.Keypress, RzConverter.ToTriggerTypes("KEYPRESS"));
            Assert.Equal(RzTriggerTypes.None, RzConverter.ToTriggerTypes("sometimes"));
            // Surrounding spaces are ignored, and 1 counts as true.
            Assert.False(RzConverter.ToBool(" false "));
            Assert.True(RzConverter.ToBool("1"));

            // The end type is the element's own text and the count sits in a Repeats child;
            // ToElementValue writes the same element back.
            EndProperty end = RzConverter.ToEndProperty(XElement.Parse("<End>ENDAFTER<Repeats>3</Repeats></End>"));
            Assert.Equal(RzEndTypes.END_AFTER, end.EndType);
            Assert.Equal(3, end.DoubleValue);
            Assert.Equal("<End>ENDAFTER<Repeats>3</Repeats></End>", RzConverter.ToElementValue(end).ToString(SaveOptions.DisableFormatting));

            // A stop marker is a percentage, so 50 gives 0.5; the stop without a marker is
            // dropped.
            RzPresetPattern pattern = RzConverter.ToPresetPattern(XElement.Parse(
                "<Pattern id=\"P\"><Stop marker=\"50\"><Color><Red>9</Red></Color></Stop><Stop><Color/></Stop></Pattern>"));
            Assert.Equal(0.5, pattern.Pattern.Stops.Single().Stop);
            Assert.Equal(9, pattern.Pattern.Stops[0].Color.R);
        }

        [Fact]
        public void StarlightDurationTicksMapToMilliseconds()
        {
            // Ticks map to milliseconds both ways: TICK_1 is 500, TICK_13 is 3000 and 1700 is
            // TICK_7. A time on no tick, such as 1234, gives the enum's default value.
            Assert.Equal(500, RzChromaDefaults.GetDurationTime(RzDurationStarlightTicks.TICK_1));
            Assert.Equal(3000, RzChromaDefaults.GetDurationTime(RzDurationStarlightTicks.TICK_13));
            Assert.Equal(RzDurationStarlightTicks.TICK_7, RzChromaDefaults.GetDurationIndex(1700));
            Assert.Equal(default(RzDurationStarlightTicks), RzChromaDefaults.GetDurationIndex(1234));
        }
    }
}
