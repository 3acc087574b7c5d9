using System;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;
using BrariVan.Toolbar.Foundation.UserSettings;
using ToolbarContextClass = BrariVan.Toolbar.Foundation.ToolbarContext.ToolbarContext;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    /// <summary>
    /// What one toolbar start hands from step to step: the context, the splash screen and its
    /// progress, the startup timer, and what earlier steps found for later ones.
    /// </summary>
    public class StartupContext
    {
        public StartupContext(ToolbarContextClass toolbarContext, PerfMonitor startupPerfMonitor, ISplashScreenWindowViewModel splashScreen, IProgress<IProgressStatus> progress)
        {
            ToolbarContext = toolbarContext;
            StartupPerfMonitor = startupPerfMonitor;
            SplashScreen = splashScreen;
            Progress = progress;
        }

        public ToolbarContextClass ToolbarContext { get; }

        public PerfMonitor StartupPerfMonitor { get; }

        public ISplashScreenWindowViewModel SplashScreen { get; }

        public IProgress<IProgressStatus> Progress { get; }

        public string LastLoginName { get; set; }

        public IToolbarAutoUpdateDetailsDto AutoUpdateDetails { get; set; }

        /// <summary>
        /// The toolbar settings as the last session left them, read before any step runs.
        /// </summary>
        public ToolbarSettings LastToolbarSettings { get; set; }

        public void ReportProgress(IProgressStatus status)
        {
            Progress?.Report(status);
        }
    }
}
