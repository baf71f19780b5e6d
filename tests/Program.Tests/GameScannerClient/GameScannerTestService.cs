using System;
using System.IO;
using GameScannerService;

namespace Program.Tests.GameScannerClient
{
    /// <summary>
    /// Starts the stand-in Game Scanner Service (stubs/GameScannerService) in this test process, once, on the real
    /// pipe name, with its lists kept in a temporary folder. Tests of any part that creates a GameScannerClient call
    /// EnsureStarted() first.
    /// </summary>
    public static class GameScannerTestService
    {
        /// <summary>
        /// The running stand-in server
        /// </summary>
        public static GameScannerServer Server { get; private set; }

        /// <summary>
        /// Temporary folder of the stand-in's lists
        /// </summary>
        public static string Folder { get; private set; }

        public static GameScannerServer EnsureStarted()
        {
            // Only the first call creates and configures the server, so every test in the process
            // shares one server and one list folder.
            if (Server == null)
            {
                // A new folder named by a GUID, so lists left by earlier runs are never read.
                Folder = Path.Combine(Path.GetTempPath(), "gss-test-" + Guid.NewGuid().ToString("N"));
                Server = new GameScannerServer();
                Server.DataFolder = Folder;
                Server.ProcessPollInterval = 200;
            }
            // Start runs on every call, not only the first, so it has to accept a server that is
            // already running.
            Server.Start();
            return Server;
        }
    }
}
