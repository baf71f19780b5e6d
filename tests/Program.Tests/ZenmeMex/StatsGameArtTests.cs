/*
 * Tests that game art is read from a game database XML file and that a device layout file is saved
 * from a URL. Each test instance makes its own uniquely named temp folder in the constructor and
 * deletes it recursively in Dispose, so files from one test never reach another.
 */
using System;
using System.IO;
using Xunit;
using ZenmeMex;

namespace Program.Tests.ZenmeMex
{
    /// <summary>
    /// Game art from the game database and the device files of the stats pages, read without WPF.
    /// </summary>
    public class StatsGameArtTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "zmx_" + Guid.NewGuid().ToString("N"));

        public StatsGameArtTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        [Fact]
        public void GameDb_GameInfoXml_GivesCoverArtAndScreenshotOfFirstGame()
        {
            string xml = Path.Combine(_dir, "gameinfo.xml");
            File.WriteAllText(xml,
                "<gamedb><game><game_id>42</game_id><title>Doom</title><cover_art>http://art/doom.jpg</cover_art></game>" +
                "<game><game_id>43</game_id><screen_shot>http://art/other.jpg</screen_shot></game></gamedb>");

            GameDbServerItem item = GameDbItem.LoadXmlItem("doom", xml);

            // The first game has no screen_shot element, and the test expects an empty string
            // rather than null for it.
            Assert.Equal(new[] { "42", "Doom", "http://art/doom.jpg", "" }, new[] { item.game_id, item.title, item.cover_art, item.screen_shot });
            // A path that doesn't exist should yield null, not throw.
            Assert.Null(GameDbItem.LoadXmlItem("none", Path.Combine(_dir, "missing.xml")));
        }

        [Fact]
        public void DeviceLayoutFile_IsSavedFromUrl_AndTinyDownloadIsRefused()
        {
            string served = Path.Combine(_dir, "served.xml");
            string layout = Path.Combine(_dir, "skins", "1234_layout.xml");
            File.WriteAllText(served, "<layout>" + new string('k', 120) + "</layout>");

            // A file URI of the local file stands in for the URL, so no network is needed; the
            // "skins" folder doesn't exist beforehand.
            Assert.True(ProductImage.GetFileFromUrl(new Uri(served).AbsoluteUri, layout));
            Assert.Equal(File.ReadAllText(served), File.ReadAllText(layout));

            string tiny = Path.Combine(_dir, "tiny.xml");
            string target = Path.Combine(_dir, "skins", "5678_layout.xml");
            // This body is far shorter than the accepted one, and the test expects no file left at
            // the target.
            File.WriteAllText(tiny, "<layout/>");
            Assert.False(ProductImage.GetFileFromUrl(new Uri(tiny).AbsoluteUri, target));
            Assert.False(File.Exists(target));
        }
    }
}
