using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Ixtelin.DataTracking.Logs;

namespace ZenmeMex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The mutex is kept in a field so it stays referenced, and held, for as long as the app
        /// runs.
        /// </summary>
        System.Threading.Mutex myMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            bool createdNew;

            // set a global mutex variable for our app
            myMutex = new System.Threading.Mutex(true, "9772F20A-F8AB-4626-9348-D9F6FD535892", out createdNew);
            // createdNew is false when another process already owns this named mutex.
            if (!createdNew)
            {
                // if we did not create a new mutex it means another instance of our app is already running so do the following:
                ActivateExistingInstance();

                // shutdown
                Application.Current.Shutdown();
                // Shutdown returns to this method, so the log line still runs; the return skips
                // base.OnStartup for this instance.
                ZallaRio.WriteLine("Existing app found. Closing this one.");
                return;
            }

            ZallaRio.WriteLine("========> Starting app ZENMEMEX");

            base.OnStartup(e);
        }
        // import the functions from the native Windows DLL
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        // use utility methods from the Process class to obtain a handle to the existing window of our application. You can now call P/Invoke functions that will make your existing application visible. 
        private void ActivateExistingInstance()
        {
            Process currentProcess = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);

            Process otherProcess = null;
            foreach (Process process in processes)
            {
                // Comparing the executable path as well as the id and name skips other programs
                // that share the process name.
                if (process.Id != currentProcess.Id &&
                    process.MainModule.FileName == currentProcess.MainModule.FileName)
                {
                    otherProcess = process;
                    break;
                }
            }

            // When no other matching process is found, nothing is activated, but this instance
            // still shuts down.
            if (null != otherProcess)
            {
                // Get the window handle
                IntPtr hWnd = otherProcess.MainWindowHandle;

                // Restore it
                ShowWindow(hWnd, (int)WindowShowStyle.ShowNormal);

                // Set focus on the application
                SetForegroundWindow(hWnd);
            }
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
        {
            ZallaRio.WriteLine("ERROR: FATAL exception: " + args.Exception.Message);
            ZallaRio.WriteLine("ERROR: FATAL exception: " + args.Exception.StackTrace);
            // The exception is logged as message then stack trace, marked handled, and the process
            // exits with code 0.
            args.Handled = true;
            // close the app
            System.Environment.Exit(0);

        }
    }
}
