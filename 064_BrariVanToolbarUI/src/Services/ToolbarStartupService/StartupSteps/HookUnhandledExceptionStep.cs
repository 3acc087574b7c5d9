using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// First step: logs exceptions that nothing caught (AppDomain and unobserved tasks) and records
    /// an AppDomain one as a crash of this session, so the next start sees how this one ended.
    /// </summary>
    internal sealed class HookUnhandledExceptionStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<HookUnhandledExceptionStep>();
        private readonly IToolbarLifeTimeService _toolbarLifeTimeService;

        public HookUnhandledExceptionStep(IToolbarLifeTimeService toolbarLifeTimeService)
        {
            _toolbarLifeTimeService = toolbarLifeTimeService;
        }

        public string Description => "Hook unhandled exceptions";

        public Task Perform(StartupContext startupContext)
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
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
    }
}
