// Example host of 006's AnalyticsDataManager: the game scanner (007) tells when a game starts and stops.
using System;
using Ixtelin.GameScannerClient;
using PririDex;
using rzdevicedllLib;

namespace AnalyticsHost
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project examples/AnalyticsHost, with the game scanner's stand-in service running
        /// </summary>
        public static void Main(string[] args)
        {
            //Data/... of the analytics are relative to the app folder
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            //the rzdevicedll stand-in: one mouse plugged in (Resources/Devices/DeviceInfo.xml knows it)
            DeviceEnumerator.Devices.Add(new MouseDevice(1001, 0, 800));

            AnalyticsDataManager analytics = new AnalyticsDataManager();
            GameScannerClient scanner = new GameScannerClient();
            scanner.GameStarted += gs => analytics.GameStarted(gs.DisplayName, gs.EntryGUID.ToString());
            scanner.GameStopped += gs => analytics.GameStopped(gs.DisplayName, gs.EntryGUID.ToString());

            Console.WriteLine("Recording the games the game scanner reports. Press Enter to stop.");
            Console.ReadLine();
        }
    }
}
