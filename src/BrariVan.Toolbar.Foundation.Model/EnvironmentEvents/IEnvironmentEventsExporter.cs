/*
 * Exports environment events, either for a given time range or for recent events.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.EnvironmentEvents
{
    public interface IEnvironmentEventsExporter
    {
        Task ExportEnvironmentEvents(DateTime from, DateTime to);
        Task ExportRecentEvents();
    }
}
