using System;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32.SafeHandles;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace Ixtelin.Stats.IPCManager
{
    /// <summary> 
    /// Rzsynapse monitor class.
    /// </summary>
    public class RzSynapseMonitor
    {
        private Task _ActiveTask;                    //stores main task
        private CancellationToken _CancelToken;      //cancellation token
        private CancellationTokenSource _CancelTokenSource; //cancellation token source
        /// <summary>
        /// Raised on the dispatcher's thread when monitoring ends; never raised if the dispatcher
        /// is null.
        /// </summary>
        public event EventHandler OnRzSynapseEnd;

        /// <summary> 
        /// Start monitoring Rzsynapse process in a different task. Does not block
        /// </summary>
        /// <param name="appdispatcher">Dispatcher to rasie event</param>
        public void StartMonitoring(Dispatcher appdispatcher)
        {
            //create new task
            _CancelTokenSource = new CancellationTokenSource();
            _CancelToken = _CancelTokenSource.Token;
            // Monitor never checks the token, so cancelling only stops a task that has not started
            // yet.
            _ActiveTask = Task.Factory.StartNew(() => Monitor(appdispatcher), _CancelToken);
        }

        /// <summary> 
        /// Start monitoring Rzsynapse process. Bocks until Ixtelin Synaspse process is closed. 
        /// </summary>
        /// <param name="appdispatcher">Dispatcher to rasie event</param>
        private void Monitor(Dispatcher appdispatcher)
        {
            // The finally block raises the end event on every path, including no match found and
            // exceptions.
            try
            {
                Process[] processes = Process.GetProcesses();
                Process rzSynapseProcess = null;
                foreach (Process process in processes)
                {
                    // Only the first process with a matching name is watched.
                    if (string.Compare(process.ProcessName, Common.RZSYNAPSE, true) == 0)
                    {
                        rzSynapseProcess = process;
                        break;
                    }
                }
                // Returning still runs the finally block, so subscribers hear of an end even if
                // the process was never running.
                if (rzSynapseProcess == null)
                    return;
                //wait till process exits
                WaitHandle[] waitForProcessExitHandle = new AutoResetEvent[1];
                waitForProcessExitHandle[0] = new AutoResetEvent(false);
                // ownsHandle is false, so the wait handle does not close the Process handle.
                waitForProcessExitHandle[0].SafeWaitHandle = new SafeWaitHandle(rzSynapseProcess.Handle, false);
                WaitHandle.WaitAny(waitForProcessExitHandle);
            }
            finally
            {
              // Invoke is synchronous; the worker waits until the handlers finish on the
              // dispatcher thread.
              if (appdispatcher != null)
                appdispatcher.Invoke(new Action(() => { 
                    if (this.OnRzSynapseEnd != null)
                        this.OnRzSynapseEnd(this, new EventArgs());
                }));
            }
        }
    }
}
