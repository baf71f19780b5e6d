/*
 * Runs the application as a single instance, using a named mutex. A second launch logs, tries to
 * raise the existing window found by its title, and exits. The first launch logs its own assembly
 * version and the version of the assembly holding RzChromaCoreManager, then opens MainWindow.
 * Shutdown and unhandled dispatcher exceptions go through the same log writer, and an unhandled
 * exception ends the process.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace AdvancedChromaConfigurator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string className, string windowTitle);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Kept in a field for the whole run so this process keeps owning the named mutex, and a
        /// later launch sees createdNew as false.
        /// </summary>
        private Mutex _singleInstanceMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("=: Application start :==============================================");

            try
            {
                bool createdNew;
                // The doubled braces in the format string become literal braces, so the name reads
                // Global\{...} around the GUID. The Global prefix puts the mutex in the
                // machine-wide namespace, so instances in other sessions count as well.
                string mutexName = string.Format("Global\\{{{0}}}", "EC9A8966-C7C8-46B6-A70D-FDEBD5EFC514");

                _singleInstanceMutex = new Mutex(true, mutexName, out createdNew);

                if (!createdNew)
                {
                    Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("instance found bring to top");
                    // The window is looked up by its title alone; the process exits below whether
                    // or not a window was found.
                    IntPtr hWnd = FindWindow(null, "Advanced Chroma Configurator");
                    if (hWnd != IntPtr.Zero)
                    {
                        ShowWindow(hWnd, 9);
                    }
                    Environment.Exit(0);
                    return;
                }
            }
            catch (Exception ex)
            {
                // A failure while creating the mutex is only logged, and startup then carries on
                // as if this were the first instance.
                Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("ERROR: Exception at" + System.Reflection.MethodInfo.GetCurrentMethod().Name + ex.Message);
            }

            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Ixtelin.DataTracking.Logs.ZallaRio.WriteLine(String.Format("Application Version {0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision));
            var logicManagerVersion = System.Reflection.Assembly.GetAssembly(typeof(Ixtelin.ChromaCoreManager.RzChromaCoreManager)).GetName().Version;
            Ixtelin.DataTracking.Logs.ZallaRio.WriteLine(String.Format("ChromaCoreManager Version {0}.{1}.{2}.{3}", logicManagerVersion.Major, logicManagerVersion.Minor, logicManagerVersion.Build, logicManagerVersion.Revision));

            var startupWindow = new MainWindow();
            startupWindow.Show();

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("=: Application stop  :==============================================");
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
        {
            Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("ERROR: FATAL exception: " + args.Exception.Message);
            Ixtelin.DataTracking.Logs.ZallaRio.WriteLine("ERROR: FATAL exception: " + args.Exception.StackTrace);
            // Marking the exception handled stops WPF's default crash handling, and the process is
            // then ended with exit code 0 whatever the error was.
            args.Handled = true;
            Environment.Exit(0);
        }
    }
}
