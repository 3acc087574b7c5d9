/*
 * Opens the toolbar's log directory with the shell. The directory path is read from the injected
 * directories provider at the moment of each call, and an info entry is logged first.
 */
using System.Diagnostics;
using BrariVan.Toolbar.Foundation;
using Common.Logging;

namespace BrariVan.Toolbar.Model.LogViewer
{
    internal class LogViewerService : ILogViewerService
    {
        private static readonly ILog Log = LogManager.GetLogger<LogViewerService>();

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;

        public LogViewerService(IToolbarDirectoriesProvider toolbarDirectoriesProvider)
        {
            Argument.RequireNotNull(toolbarDirectoriesProvider, "toolbarDirectoriesProvider");

            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
        }

        public void OpenLogs()
        {
            Log.InfoFormat("Open logs");
            // Process.Start with a directory path and no program lets the shell choose the
            // handler, which is normally Explorer for a folder.
            Process.Start(_toolbarDirectoriesProvider.ToolbarLogDirectory);
        }
    }
}
