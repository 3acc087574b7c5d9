using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.EventLog
{
    /// <summary>
    /// Exports the Windows Application log entries of the given levels and time span to an .evtx
    /// file; all levels when none is given.
    /// </summary>
    public class EventLogExporter : IEventLogExporter
    {
        private static readonly ILog Log = LogManager.GetLogger<EventLogExporter>();
        private const string LogName = "Application";

        public Task<bool> TryExportLogs(string filePath, DateTime from, DateTime to, params WindowsEventLevel[] eventLevels)
        {
            return Task.Run(() =>
            {
                var query = BuildQuery(from, to, eventLevels);
                try
                {
                    using (var session = new EventLogSession())
                    {
                        session.ExportLogAndMessages(LogName, PathType.LogName, query, filePath);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Log.Warn($"Could not export the {LogName} event log to {filePath}", e);
                    return false;
                }
            });
        }

        private static string BuildQuery(DateTime from, DateTime to, WindowsEventLevel[] eventLevels)
        {
            var time = $"TimeCreated[@SystemTime>='{from.ToUniversalTime():o}' and @SystemTime<='{to.ToUniversalTime():o}']";
            if (eventLevels == null || eventLevels.Length == 0)
            {
                return $"*[System[{time}]]";
            }

            var levels = string.Join(" or ", eventLevels.Select(level => $"Level={(int)level}"));
            return $"*[System[({levels}) and {time}]]";
        }
    }
}
