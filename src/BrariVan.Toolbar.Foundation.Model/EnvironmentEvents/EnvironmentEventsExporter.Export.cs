using System;
using System.IO;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.EventLog;

namespace BrariVan.Toolbar.Foundation.Model.EnvironmentEvents
{
    /// <summary>
    /// The export itself: the machine's critical, error and warning events of the range go to a file
    /// in the toolbar's log folder. A range is exported from the end of the previous export on, and
    /// one shorter than the minimal range is skipped.
    /// </summary>
    internal partial class EnvironmentEventsExporter
    {
        public async Task ExportEnvironmentEvents(DateTime from, DateTime to)
        {
            if (from < _lastExportingDate)
            {
                from = _lastExportingDate;
            }

            if (to - from < MinimalExportRange)
            {
                Log.DebugFormat("Environment events from {0} to {1} are already exported", from, to);
                return;
            }

            var filePath = Path.Combine(_toolbarLogFolder, $"EnvironmentEvents_{to:yyyyMMdd_HHmmss}.evtx");
            if (await _eventLogExporter.TryExportLogs(filePath, from, to, WindowsEventLevel.Critical, WindowsEventLevel.Error, WindowsEventLevel.Warning))
            {
                _lastExportingDate = to;
            }
            else
            {
                Log.WarnFormat("Environment events from {0} to {1} were not exported", from, to);
            }
        }
    }
}
