/*
 * Writes batches of log entries and is disposable.
 */
using System.Collections.Generic;
using GarlaTro.Core.Logging.Entries;

namespace GarlaTro.Core.Logging
{
    public interface ILoggingEntryWriter : System.IDisposable
    {
        void Write(IEnumerable<BaseLoggingEntry> entries);
    }
}
