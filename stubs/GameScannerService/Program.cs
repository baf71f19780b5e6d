// Stands in for the Windows "Ixtelin Game Scanner Service" (GSS) host program: runs the stand-in server until Enter.
using System;
using System.Threading;

namespace GameScannerService
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/GameScannerService [-- dataFolder]
        /// </summary>
        public static void Main(string[] args)
        {
            GameScannerServer server = new GameScannerServer();
            if (args.Length > 0)
                server.DataFolder = args[0];
            server.Start();
            Console.WriteLine("Game Scanner Service stand-in on pipe {0}, lists in {1}. Press Enter to stop.", server.PipeName, server.DataFolder);
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite); // no console: run until the process is ended
            server.Stop();
        }
    }
}
