/*
 * Exercises configurator logic that needs no UI: the language read from the registry, adding a
 * layer of each offered effect type, and matching saved layer key positions to the keys of a drawn
 * keyboard. Each test builds its own managers and key lists, so no state passes between tests.
 */
using System.Collections.Generic;
using System.Linq;
using AdvancedChromaConfigurator;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;
using Xunit;

namespace Program.Tests.Configurator
{
    /// <summary>
    /// The configurator's (002) own logic that runs without WPF: language, adding layers,
    /// matching saved layer keys to the drawn keyboard's keys.
    /// </summary>
    public class ConfiguratorTests
    {
        /// <summary>
        /// Builds a bare key whose LED position stores the column as X and the row as Y, the pair
        /// the matcher compares against saved layer key positions.
        /// </summary>
        private static RzKeyInfo Key(int row, int col)
        {
            var key = new RzKeyInfo();
            key.LedMatrix = new KeyboardDefines.LEDMATRIX { X = col, Y = row };
            return key;
        }

        [Fact]
        public void Language_WithoutSynapseRegistryValue_IsEnglish()
        {
            Assert.Equal(1033, RzRegistryManager.GetSynapseLanguageValue());
        }

        [Fact]
        public void AddLayer_EachEffectOfTheAddList_GivesALayerOfThatEffect()
        {
            var effects = new RzLayerEffectManager();
            var ui = new RzUiLayerManager();
            ui.Initialize(effects);

            // None is left out, so each remaining type is added exactly once, in list order, and
            // the result order can be compared directly.
            List<RzLayerTypes> offered = RzLayerUtils.GetLayerTypes().Where(t => t != RzLayerTypes.None).ToList();
            List<RzLayerFile> added = offered.Select(t => ui.AddNewLayer(t)).ToList();

            Assert.Equal(offered, added.Select(f => f.LayerType).ToList());
            Assert.Equal(added, effects.Items);
            Assert.All(added, f => Assert.True(f.IsEnabled));
            // Eight distinct Uuids means every added layer got its own identifier.
            Assert.Equal(8, added.Select(f => f.Uuid).Distinct().Count());
        }

        [Fact]
        public void LoadSavedLayer_MatchesGroupKeysToKeyboardKeysByLedPosition()
        {
            RzKeyInfo w = Key(2, 3), a = Key(3, 2), space = Key(5, 7);
            var pool = new List<RzKeyInfo> { w, a, space };
            var wasd = new RzLayerEffectStaticProperties();
            wasd.Keys.Add(new LayerKeyItem(2, 3, 0));
            wasd.Keys.Add(new LayerKeyItem(3, 2, 0));
            wasd.Keys.Add(new LayerKeyItem(0, 21, 0)); // no such key on this keyboard
            var loaded = new RzLayerEffectStaticProperties();
            loaded.KeyInfoItems.Add(space);            // already matched: left alone

            // Expected trace: saved positions (2,3) and (3,2) find w and a, which leave the pool
            // and join the first group. Position (0,21) finds nothing but is still cleared from
            // Keys. Space stays in the pool because no group asks for it.
            RzUiLayerManager.MatchKeysToGroup(pool, new List<RzLayerEffectStaticProperties> { wasd, loaded });

            Assert.Equal(new[] { w, a }, wasd.KeyInfoItems);
            Assert.Empty(wasd.Keys);
            Assert.Contains(wasd, w.AssociatedGroups);
            Assert.Equal(new[] { space }, pool);
            Assert.Equal(new[] { space }, loaded.KeyInfoItems);
        }
    }
}
