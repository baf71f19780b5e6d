/*
 * Watches for a running process named by Common.RZSYNAPSE and raises OnRzSynapseEnd on the given
 * dispatcher's thread once that process exits. StartMonitoring runs Monitor on a background task,
 * which scans the process list once and then blocks on that process's handle until it ends. The
 * event is raised from a finally block, so it also fires when no matching process is found or the
 * wait throws.
 */
using Ixtelin.DataTracking.Logs;
using System;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace Ixtelin.Chroma.IPCManager
{
    public class RzSynapseMonitor
    {
        public event EventHandler OnRzSynapseEnd;

        // for polling
        private Task _ActiveTask;
        private CancellationTokenSource _CancelTokenSource;
        private CancellationToken _CancelToken;

        /// <summary>
        /// Each call replaces the stored token source and task; pass the dispatcher of the thread
        /// the event handlers should run on.
        /// </summary>
        public void StartMonitoring(Dispatcher appdispatcher)
        {
            // create task
            _CancelTokenSource = new CancellationTokenSource();
            _CancelToken = _CancelTokenSource.Token;
            _ActiveTask = Task.Factory.StartNew(() => Monitor(appdispatcher), _CancelToken);
        }

        private void Monitor(Dispatcher appdispatcher)
        {
            try
            {
                // find process
                var ProcessList = Process.GetProcesses();
                Process ProcessSynapse = null;
                foreach (Process ProcessStat in ProcessList)
                {
                    ZallaRio.WriteLine(String.Format("compare process name {0} with {1}", ProcessStat.ProcessName, Common.RZSYNAPSE));

                    // Matches the process name without its extension, so "rzsynapse" also counts;
                    // the first match ends the scan.
                    if (String.Compare(ProcessStat.ProcessName, Common.RZSYNAPSE, true) == 0)
                    {
                        ProcessSynapse = ProcessStat;
                        break;
                    }
                }

                // if not found, then return;
                if (ProcessSynapse == null)
                {
                    // Returning here still runs the finally block, so subscribers are notified
                    // even when the process was never running.
                    return;
                }

                // create wait event
                ZallaRio.WriteLine("create wait event");

                // The event's own handle is replaced by the process handle with ownsHandle false,
                // so the Process object keeps ownership of it.
                WaitHandle[] waitHandles = new WaitHandle[] { new AutoResetEvent(false) };
                ((AutoResetEvent)waitHandles[0]).SafeWaitHandle = new SafeWaitHandle(ProcessSynapse.Handle, false);

                // do polling (it is block call, so it will not continue)
                ZallaRio.WriteLine("wait process to end");

                // A process handle is signaled when the process exits, so this call returns only
                // then.
                WaitHandle.WaitAny(waitHandles);

                ZallaRio.WriteLine("process end");

            }
            finally
            {
                // call c# main window close on main thread
                if (appdispatcher != null)
                {
                    // If appdispatcher is null, the event is not raised at all.
                    appdispatcher.Invoke(new Action(() =>
                    {
                        if (OnRzSynapseEnd != null)
                        {
                            OnRzSynapseEnd(this, new EventArgs());
                        }
                    }));
                }
            }

        }
    }

}
