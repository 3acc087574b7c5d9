using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// First step: logs exceptions that nothing caught (AppDomain, unobserved tasks and the
    /// dispatcher) and records an AppDomain one as a crash of this session, so the next start sees
    /// how this one ended. A dispatcher one is marked handled and the toolbar keeps running.
    /// </summary>
    internal sealed class HookUnhandledExceptionStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<HookUnhandledExceptionStep>();
        private readonly IToolbarLifeTimeService _toolbarLifeTimeService;
        private readonly IApplication _application;

        public HookUnhandledExceptionStep(IToolbarLifeTimeService toolbarLifeTimeService, IApplication application)
        {
            _toolbarLifeTimeService = toolbarLifeTimeService;
            _application = application;
        }

        public string Description => "Hook unhandled exceptions";

        public Task Perform(StartupContext startupContext)
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
            _application.Dispatcher.UnhandledException += OnDispatcherUnhandledException;
            return Task.CompletedTask;
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Log.Fatal("Unhandled AppDomain exception.", e.ExceptionObject as Exception);
            TaskHelper.IgnoreAwait(_toolbarLifeTimeService.ReportToolbarCrashed(ShutdownReason.UnhandledException), Log, "Failed to report the toolbar crash");
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Log.Error("Unobserved Task exception.", e.Exception);
            e.SetObserved();
        }

        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Error("Unhandled Dispatcher exception.", e.Exception);
            e.Handled = true;
        }
    }
}
