using System;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.EventLog
{
    /// <summary>
    /// Writes events of the chosen levels within a time range to an .evtx file.
    /// </summary>
    public interface IEventLogExporter
    {
        /// <summary>
        /// Configures filters to search for specific events from specified logs in event log database and export to files. 
        /// Returns true or false when event is not null/null, respectively
        /// </summary>
        /// <param name="filePath">The file path to the exported event logs (.evtx)</param>
        /// <param name="from">The start date time to query from</param>
        /// <param name="to">The end date time to query to</param>
        /// <param name="eventLevels">The levels of events to retrieve</param>
        /// <returns>True or false when event is not null/null, respectively</returns>
        Task<bool> TryExportLogs(string filePath, DateTime from, DateTime to, params WindowsEventLevel[] eventLevels);
    }

    /// <summary>
    /// Windows event levels
    /// </summary>
    public enum WindowsEventLevel
    {

        /// <summary>
        /// The Critical level.
        /// </summary>
        Critical = 1,

        /// <summary>
        /// The Error level.
        /// </summary>
        Error = 2,

        /// <summary>
        /// The Warning level.
        /// </summary>
        Warning = 3,

        /// <summary>
        /// The Information level.
        /// </summary>
        Information = 4,

        /// <summary>
        /// The Verbose level.
        /// </summary>
        Verbose = 5
    }
}
