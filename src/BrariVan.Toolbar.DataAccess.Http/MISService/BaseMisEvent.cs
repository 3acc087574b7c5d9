/*
 * Abstract base for MIS events: a subclass supplies the event name and fills the protected
 * dictionary, which the IMisEvent interface exposes as key/value pairs.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal abstract class BaseMisEvent : IMisEvent
    {
        public abstract string EventName { get; }

        protected Dictionary<string, object> Data { get; set; }

        /// <summary>
        /// Returns null if a subclass never assigns Data.
        /// </summary>
        IEnumerable<KeyValuePair<string, object>> IMisEvent.Data => Data;
    }
}
