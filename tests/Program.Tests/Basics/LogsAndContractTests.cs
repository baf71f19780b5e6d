/*
 * Checks two small shared pieces: ZallaRio's log file, and the round trip of the game-scanner
 * contract types through Common's byte serializers. The log test finds the file by the entry
 * assembly's name and picks out its own lines by a fresh marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ixtelin.DataTracking.Logs;
using Ixtelin.GameScannerCommon;
using Xunit;

namespace Program.Tests.Basics
{
    public class LogsAndContractTests
    {
        [Fact]
        public void ZallaRioAppendsTimestampedLinesToItsLogFile()
        {
            // The logger's file lies in the common application data folder, under a fixed folder
            // chain, named after the entry assembly with .log.
            string logFile = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Ixtelin", "Synapse", "Logs", "ZenmeMex",
                Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) + ".log");
            string marker = Guid.NewGuid().ToString("N");

            // An explicit time is printed as [yyyy-MM-dd HH:mm:ss:fff], so 7 ms becomes :007.
            ZallaRio.WriteLine(new DateTime(2024, 2, 3, 4, 5, 6, 7), marker + " fixed");
            ZallaRio.WriteLine(marker + " now");

            string[] lines = File.ReadAllLines(logFile);
            Assert.Contains("[2024-02-03 04:05:06:007] " + marker + " fixed", lines);
            // The overload without a time uses the local clock, so only the date prefix can be
            // checked.
            Assert.Contains(lines, l => l.StartsWith("[" + DateTime.Now.ToString("yyyy-MM-dd")) && l.EndsWith("] " + marker + " now"));
        }

        [Fact]
        public void ContractTypesRoundTripAsXml()
        {
            Guid entry = Guid.NewGuid();
            // The second signature leaves EntryGUID and most fields unset, so unset values must
            // survive the round trip too.
            var list = new List<GameSignature>
            {
                new GameSignature { DisplayName = "Game One", EntryGUID = entry, GameID = "1", ProcessName = "game1", LaunchParams = "-x" },
                new GameSignature { DisplayName = "Game Two", GameID = "2" }
            };
            var info = new GameInfo { INFO_DisplayName = "Game One", INFO_EntryGUID = entry, INFO_GameID = "1", INFO_LaunchExe = "C:\\Games\\one.exe" };

            var listBack = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), Common.SerializeObject2Bytes(typeof(List<GameSignature>), list));
            var infoBack = (GameInfo)Common.DeserializeBytes2Object(typeof(GameInfo), Common.SerializeObject2Bytes(typeof(GameInfo), info));

            Assert.Equal(2, listBack.Count);
            Assert.Equal("Game One", listBack[0].DisplayName);
            Assert.Equal(entry, listBack[0].EntryGUID);
            Assert.Equal("game1", listBack[0].ProcessName);
            Assert.Equal("-x", listBack[0].LaunchParams);
            Assert.Equal("2", listBack[1].GameID);
            Assert.Equal(entry, infoBack.INFO_EntryGUID);
            Assert.Equal("C:\\Games\\one.exe", infoBack.INFO_LaunchExe);
        }
    }
}
