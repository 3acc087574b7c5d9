/*
 * Ties the toolbar to operating-system shutdown. At startup it asks Windows to place this process
 * early in the shutdown order, subscribes on the UI thread to the application's session-ending
 * event, and hooks process exit. When the session ends, it tries to hold a shutdown block on the
 * main window and cancels the event once the block exists. It then runs the internal shutdown on
 * the thread pool and releases the block afterwards. On process exit with no shutdown in progress,
 * it only reports the closure as a termination signal.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
namespace BrariVan.Toolbar.Foundation.UI.Shutdown
{
    using System;
    using System.ComponentModel;
    using System.Reactive.Disposables;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Threading.Tasks;

    using global::Common.Logging;
    using Model;
    using Native;
    using Threading;
    using ToolbarContext;
    using UserSettings;

    [ManualRegistration]
    internal sealed class SystemShutdownHandler : IToolbarApplicationService
    {
        private static readonly ILog Log = LogManager.GetLogger<SystemShutdownHandler>();

        /// <summary>
        /// Called only when a session ends, not at construction.
        /// </summary>
        private readonly Func<IInternalShutdownService> _shutdownServiceFactory;
        private readonly IToolbarLifeTimeService _lifeTimeService;
        private readonly IApplication _application;
        private readonly IToolbarContext _toolbarContext;

        public SystemShutdownHandler(Func<IInternalShutdownService> shutdownServiceFactory, IApplication application, IToolbarLifeTimeService lifeTimeService, IToolbarContext toolbarContext)
        {
            _shutdownServiceFactory = shutdownServiceFactory;
            _application = application;
            _lifeTimeService = lifeTimeService;
            _toolbarContext = toolbarContext;
        }

        /// <summary>
        /// A failure to set the shutdown level is logged and does not stop the remaining
        /// registrations.
        /// </summary>
        public Task Initialize()
        {
            try
            {
                SetToolbarToShutdownFirst();
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while trying to configure Toolbar to shutdown first", e);
            }

            // The SessionEnding subscription is queued to the dispatcher, so it happens after this
            // method returns. It is skipped when there is no application or dispatcher.
            if (_application != null && _application.Dispatcher != null)
                _application.Dispatcher.BeginInvoke(new Action(() =>  _application.SessionEnding += OnSessionEnding));

            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;


            return TaskHelper.CompletedTask;
        }

        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            // Unsubscribing first makes this handler run at most once.
            AppDomain.CurrentDomain.ProcessExit -= CurrentDomain_ProcessExit;

            // Only an exit with no shutdown in progress is reported here, as a termination signal.
            // The report is waited on for at most 5 s.
            if (!_toolbarContext.IsShuttingDown)
            {
                _lifeTimeService.ReportToolbarClosed(ShutdownReason.TerminationSignal)
                    .Wait(TimeSpan.FromSeconds(5));
            }
        }

        private static void SetToolbarToShutdownFirst()
        {
            // Level 1024 is above the default application level of 0x280, and processes with
            // higher levels are asked to end earlier; 0 passes no flags. The parameterless
            // Win32Exception picks up the last Win32 error.
            if (!WindowsAPI.SetProcessShutdownParameters(1024, 0))
            {
                throw new Win32Exception();
            }
        }

        private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            IntPtr handle;
            try
            {
                // Cancel is set only after the block is created. If creation throws, Cancel keeps
                // its incoming value and the handle is zero, so the later destroy does nothing.
                handle = CreateShutdownBlock();
                e.Cancel = true;
            }
            catch (Exception exception)
            {
                Log.ErrorFormat("Exception while creating shutdown block reason", exception);
                handle = IntPtr.Zero;
            }

            // The shutdown is not awaited, so the event handler returns promptly. The block is
            // destroyed in a continuation that runs whether the shutdown task succeeded or
            // faulted.
            TaskHelper.IgnoreAwait(HandleSessionEnding(e.ReasonSessionEnding).ContinueWith(_ => DestroyShutdownBlock(handle)), Log, "Failed to handle session end");

            Log.Info("SessionEnding handler completed");
        }

        /// <summary>
        /// Returns the main window handle used for the block. When there is no main window, no
        /// block is created and zero is returned.
        /// </summary>
        private IntPtr CreateShutdownBlock()
        {
            IntPtr mainWindowHandle = _application.MainWindow?.GetHandle() ?? IntPtr.Zero;
            if (mainWindowHandle != IntPtr.Zero)
            {
                if (!WindowsAPI.ShutdownBlockReasonCreate(mainWindowHandle, "LanriTia is shutting down"))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }

            return mainWindowHandle;
        }

        /// <summary>
        /// Never throws: a zero handle is skipped, and both a failed destroy call and any exception
        /// are only logged.
        /// </summary>
        private static void DestroyShutdownBlock(IntPtr handle)
        {
            try
            {
                if (handle != IntPtr.Zero)
                {
                    Log.Info("Destroying shutdown block reason");
                    if (!WindowsAPI.ShutdownBlockReasonDestroy(handle))
                    {
                        Win32Exception win32Exception = new Win32Exception(Marshal.GetLastWin32Error());
                        Log.WarnFormat("Exception while destroying shutdown block reason", win32Exception);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to destroy shutdown block", e);
            }
        }

        /// <summary>
        /// Exceptions from the shutdown are logged and dropped here, so the continuation in
        /// OnSessionEnding sees a completed task.
        /// </summary>
        private async Task HandleSessionEnding(ReasonSessionEnding e)
        {
            Log.InfoFormat("Session ending event received with reason '{0}'", e);
            await TaskHelper.LogAndIgnoreExceptions(TaskHelper.RunOnThreadPool(async () =>
            {
                await _shutdownServiceFactory().ShutdownAsync(ShutdownReason.ShutdownOnSystemSessionEnding);
            }), Log, "Failed to shutdown");
        }
    }
}
