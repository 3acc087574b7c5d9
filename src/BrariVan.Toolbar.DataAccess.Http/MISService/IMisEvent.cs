using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    /// <summary>
    /// One usage event: its name and its key/value payload.
    /// </summary>
    internal interface IMisEvent
    {
        /// <summary>
        /// Gets the name of the event.
        /// </summary>
        /// <value>
        /// The name of the event.
        /// </value>
        string EventName { get; }

        /// <summary>
        /// Gets the data that event contains.
        /// </summary>
        /// <value>
        /// The data that event contains.
        /// </value>
        IEnumerable<KeyValuePair<string, object>> Data { get; }
    }
}
