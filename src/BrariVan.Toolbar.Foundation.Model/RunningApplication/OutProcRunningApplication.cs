/*
 * Wraps an external process as a running application. The constructor subscribes to the process
 * Exited event. When that event fires, the handler reads the exit code, notifies ApplicationClosed
 * subscribers with the recorded closing reason and completes a task. Closing kills the process and
 * awaits that task, so the close call returns only after the exit handler has notified
 * subscribers. A subscriber added after the process has already exited is invoked at once instead
 * of being stored. The closing reason is volatile because it can be written by a close request or
 * SetClosingReason and read by the exit handler on different threads.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Win32;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
    /// <summary>
    /// Application started as separate process
    /// This process can be killed from another, indirectly managed living via plexus
    /// </summary>
    internal class OutProcRunningApplication : RunningApplicationBase, IIndirectlyClosableApp
    {
        private readonly IProcess _process;
        private static new readonly ILog Log = LogManager.GetLogger<OutProcRunningApplication>();
        /// <summary>
        /// Completed with the exit code by ProcessOnExited and awaited by DoCloseApplication.
        /// TrySetResult keeps a second completion attempt from throwing.
        /// </summary>
        private readonly TaskCompletionSource<int> _processExited = new TaskCompletionSource<int>();
        private volatile AppClosingReason _closingReason;
        /// <summary>
        /// Starts as an empty delegate, so invoking it needs no null check when nobody has
        /// subscribed.
        /// </summary>
        private Action<IRunningApplication, ApplicationClosedEventArgs> _onAppClosed = (application, args) => { };
        
        public OutProcRunningApplication(IProcess process, ILaunchMessage launchMessage) : base(launchMessage)
        {
            _process = process;
            process.Exited += ProcessOnExited;
        }

        private void ProcessOnExited(object sender, EventArgs eventArgs)
        {
            // Detaches first so this instance reacts to the exit only once.
            _process.Exited -= ProcessOnExited;

            var exitCode = _process.ExitCode;
            Log.DebugFormat("Application with id {0} is exited with exit code {1}", _process.Id, exitCode);
            // Subscribers are notified before the task completes, so an awaiting
            // DoCloseApplication resumes only after they have run.
            _onAppClosed(this, new ApplicationClosedEventArgs(exitCode, _closingReason));
            _processExited.TrySetResult(exitCode);
        }

        public override IProcess Process => _process;

        public override int? ProcessId => _process.Id;

        public override event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed
        {
            add
            {
                // An already exited process will not raise Exited for this subscriber, so it gets
                // the close notification immediately rather than being added to the list.
                if (_process.HasExited)
                {
                    Log.DebugFormat("Application with id {0} is already exited with exit code {1}",_process.Id, _process.ExitCode);
                    value(this, new ApplicationClosedEventArgs(_process.ExitCode, _closingReason));
                }
                else
                {
                    _onAppClosed += value;
                }
            }

            remove => _onAppClosed -= value;
        }

        public override void BringToFront()
        {
            if (_process.HasExited)
            {
                Log.DebugFormat("Try to bring to front exited process with id {0}", _process.Id);
                return;
            }

            var handle = _process.MainWindowHandle;
            // A zero handle leaves nothing to activate, so the call stops here without calling the
            // Win32 functions.
            if (handle == IntPtr.Zero)
            {
                Log.DebugFormat("Try to bring to front process with id {0} MainWindowHandle is IntPtr.Zero", _process.Id);
                return;
            }
            
            WinApi.SetForegroundWindow(handle);
            // A minimized window needs Restore to come back to its normal size and position;
            // otherwise Show is enough.
            var showWindowCommands = WinApi.IsIconic(handle) ? WinApi.ShowWindowCommands.Restore : WinApi.ShowWindowCommands.Show;
            Log.DebugFormat("Bring to front process with id {0} with folowing command: {1}", _process.Id, showWindowCommands);
            WinApi.ShowWindow(handle, showWindowCommands);
        }

        protected override async Task DoCloseApplication(AppClosingReason reason)
        {
            if (_process.HasExited)
            {
                Log.WarnFormat("Process {0} is already exited. Cannot kill it again.", _process.Id);
                return;
            }
            
            Log.InfoFormat("Forcibly killing process {0}", _process.Id);
            // The reason is stored before Kill so that the exit handler, which reads it, reports
            // why the app was closed.
            _closingReason = reason;
            _process.Kill(); // Immediately killing process. A little bit rude, but there is no better option
            // Waits for the Exited handler rather than returning as soon as Kill is issued.
            await _processExited.Task;
        }

        public override void TryReload(ILaunchMessage launchMessage)
        {
        }

        /// <summary>
        /// Lets a caller record a reason when the process is ended other than through
        /// DoCloseApplication, so the later exit notification carries that reason.
        /// </summary>
        public void SetClosingReason(AppClosingReason closingReason)
        {
            _closingReason = closingReason;
        }
    }
}
