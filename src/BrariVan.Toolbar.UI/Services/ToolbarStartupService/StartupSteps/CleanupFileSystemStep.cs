/*
 * Runs the log cleanup service once as a startup step. The awaited call sits inside the try, so
 * faults raised after its first await are caught too and only logged.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.LogShipping;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Clears old log files off the disk. A failure is logged and startup goes on.
    /// </summary>
    internal sealed class CleanupFileSystemStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<CleanupFileSystemStep>();
        private readonly ILogCleanupService _logCleanupService;

        public CleanupFileSystemStep(ILogCleanupService logCleanupService)
        {
            _logCleanupService = logCleanupService;
        }

        public string Description => "Cleanup file system";

        /// <summary>
        /// The startup context is not used, and this step reports no progress.
        /// </summary>
        public async Task Perform(StartupContext startupContext)
        {
            try
            {
                await _logCleanupService.Cleanup();
            }
            catch (Exception e)
            {
                Log.Warn("File system cleanup failed", e);
            }
        }
    }
}
