/*
 * Tracks the launch of one desktop shell entry point instance as one-shot tasks that callers can
 * await: start, prepare, ready, launch and close. The Set methods are called as the launch
 * advances, and each later stage also completes the earlier ones, so SetReady or SetLaunched
 * finishes any stage that was skipped. SetClosed and SetFailed fault every stage not yet finished.
 * Once the close task finishes, the running application recorded by SetLaunched is told its entry
 * point closed. Progress is pushed and observed through one shared subject.
 */
using Common.Logging;
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Launch state for desktop shell application
    /// </summary>
    internal sealed class DesktopShellAppLaunchState : IDesktopShellAppLaunchState 
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellAppLaunchState>();

        /// <summary>
        /// Exposed twice below, as ProgressObserver for producers and ProgressObservable for
        /// subscribers, so values pushed in reach the current subscribers.
        /// </summary>
        private readonly Subject<DesktopShellProgressDto> _progressSubject;
        private readonly TaskCompletionSource _startCompletion = new TaskCompletionSource();
        private readonly TaskCompletionSource _prepareCompletion = new TaskCompletionSource();
        private readonly TaskCompletionSource<IDesktopShellRunningApplication> _launchCompletion = new TaskCompletionSource<IDesktopShellRunningApplication>();
        private readonly TaskCompletionSource _closeCompletion = new TaskCompletionSource();
        private readonly TaskCompletionSource _readyCompletion = new TaskCompletionSource();

        /// <summary>
        /// Set once by SetLaunched and null until then; while it is set, a second launch is
        /// rejected.
        /// </summary>
        private IDesktopShellRunningApplication _application;

        public DesktopShellAppLaunchState(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance, ILaunchMessage launchMessage)
        {
            // Registered before any Set call can fault them, because SetClosed and SetFailed fault
            // every stage, including tasks no caller awaits.
            TaskHelper.SuppressNonAwaitedExceptions(_startCompletion.Task);
            TaskHelper.SuppressNonAwaitedExceptions(_prepareCompletion.Task);
            TaskHelper.SuppressNonAwaitedExceptions(_launchCompletion.Task);
            TaskHelper.SuppressNonAwaitedExceptions(_closeCompletion.Task);
            TaskHelper.SuppressNonAwaitedExceptions(_readyCompletion.Task);
            ApplicationEntryPointInstance = applicationEntryPointInstance;
            _progressSubject = new Subject<DesktopShellProgressDto>();
            LaunchMessage = launchMessage;
            // If closing happens before SetLaunched, _application is still null and the
            // continuation only logs; after a launch the running application gets
            // OnEntryPointClosed with AppClosingReason.No.
            _closeCompletion.Task.ContinueWithSynchronously(t =>
            {
                Log.InfoFormat("Entry point instance closed {0}", applicationEntryPointInstance.EntryPoint.EntryPointInstanceId);

                _application?.OnEntryPointClosed(AppClosingReason.No);
            });
        }

        public DesktopShellApplicationEntryPointInstanceDto ApplicationEntryPointInstance { get; }
        public ILaunchMessage LaunchMessage { get; }
        public IObservable<DesktopShellProgressDto> ProgressObservable => _progressSubject;
        public IObserver<DesktopShellProgressDto> ProgressObserver => _progressSubject;
        public Task StartCompletion => _startCompletion.Task;
        public Task PrepareCompletion => _prepareCompletion.Task;
        public Task ReadyCompletion => _readyCompletion.Task;
        public Task<IDesktopShellRunningApplication> LaunchCompletion => _launchCompletion.Task;
        public Task CloseCompletion => _closeCompletion.Task;

        public void SetStarted()
        {
            Log.InfoFormat("SetStarted {0}", ApplicationEntryPointInstance.EntryPoint.EntryPointInstanceId);

            _startCompletion.TryCompleteOnThreadPool();
        }

        public void SetPrepared()
        {
            Log.InfoFormat("SetPrepared {0}", ApplicationEntryPointInstance.EntryPoint.EntryPointInstanceId);

            // Start is completed too, so a launch that reports prepared without a separate
            // SetStarted call still releases anyone awaiting StartCompletion.
            _prepareCompletion.TryCompleteOnThreadPool();
            _startCompletion.TryCompleteOnThreadPool();
        }

        public void SetReady()
        {
            Log.InfoFormat("SetReady {0}", ApplicationEntryPointInstance.EntryPoint.EntryPointInstanceId);

            _prepareCompletion.TryCompleteOnThreadPool();
            _startCompletion.TryCompleteOnThreadPool();
            _readyCompletion.TryCompleteOnThreadPool();
        }

        public void SetLaunched(IDesktopShellRunningApplication application)
        {
            Log.InfoFormat("SetLaunched {0}", ApplicationEntryPointInstance.EntryPoint.EntryPointInstanceId);

            Argument.RequireNotNull(application, nameof(application));
            // A null argument is rejected first; a repeated call then throws instead of replacing
            // the application that the close continuation will notify.
            if (_application != null)
            {
                throw new InvalidOperationException("Launch already completed");
            }

            _application = application;
            // Every earlier stage is completed as well, so a launch reported straight after
            // creation still finishes StartCompletion, PrepareCompletion and ReadyCompletion.
            _launchCompletion.TrySetResultOnThreadPool(application);
            _prepareCompletion.TryCompleteOnThreadPool();
            _startCompletion.TryCompleteOnThreadPool();
            _readyCompletion.TryCompleteOnThreadPool();
        }

        public void SetClosed()
        {
            Log.InfoFormat("SetClosed {0}", ApplicationEntryPointInstance.EntryPoint.EntryPointInstanceId);

            // Each unfinished stage is faulted with its own message, so awaiting ReadyCompletion
            // throws "Application closed before ready to launch". The close task itself completes
            // normally, and stages that already finished keep their outcome because a completed
            // task cannot change state.
            _launchCompletion.TrySetExceptionOnThreadPool(new InvalidOperationException("Application closed before launched"));
            _prepareCompletion.TrySetExceptionOnThreadPool(new InvalidOperationException("Application closed before prepared to launch"));
            _startCompletion.TrySetExceptionOnThreadPool(new InvalidOperationException("Application closed before started to launch"));
            _readyCompletion.TrySetExceptionOnThreadPool(new InvalidOperationException("Application closed before ready to launch"));
            _closeCompletion.TryCompleteOnThreadPool();
        }

        public void SetFailed(Exception ex)
        {
            Log.InfoFormat("SetFailed {0}", ApplicationEntryPointInstance.EntryPoint.EntryPointInstanceId);

            // Unlike SetClosed, the same exception faults all five stages, the close task
            // included, so awaiting CloseCompletion also throws it.
            _launchCompletion.TrySetExceptionOnThreadPool(ex);
            _prepareCompletion.TrySetExceptionOnThreadPool(ex);
            _readyCompletion.TrySetExceptionOnThreadPool(ex);
            _closeCompletion.TrySetExceptionOnThreadPool(ex);
            _startCompletion.TrySetExceptionOnThreadPool(ex);
        }
    }
}
