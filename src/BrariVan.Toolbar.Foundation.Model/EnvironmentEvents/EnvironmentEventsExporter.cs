/*
 * Exports environment events for a time window, using an event log exporter and the toolbar log
 * folder, which is read once at construction. ExportRecentEvents covers the last day.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.EventLog;

namespace BrariVan.Toolbar.Foundation.Model.EnvironmentEvents
{
    [ManualRegistration]
    internal partial class EnvironmentEventsExporter : IEnvironmentEventsExporter
    {
        private static readonly ILog Log = LogManager.GetLogger<EnvironmentEventsExporter>();

        private static readonly TimeSpan DefaultEventGatheringPeriod = TimeSpan.FromDays(1);
        private static readonly TimeSpan MinimalExportRange = TimeSpan.FromSeconds(3);

        private readonly IEventLogExporter _eventLogExporter;
        private readonly string _toolbarLogFolder;

        private DateTime _lastExportingDate;

        public EnvironmentEventsExporter(IToolbarDirectoriesProvider toolbarDirectoriesProvider, IEventLogExporter eventLogExporter)
        {
            _eventLogExporter = eventLogExporter;
            _toolbarLogFolder = toolbarDirectoriesProvider.ToolbarLogDirectory;
        }

        public Task ExportRecentEvents()
        {
            // Local time is read once, so both bounds come from the same instant. Called at 10:00,
            // the window runs from 10:00 the previous day to 10:00.
            var now = DateTime.Now;
            return ExportEnvironmentEvents(now.Add(-DefaultEventGatheringPeriod), now);
        }
    }
}
