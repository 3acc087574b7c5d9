using System;

namespace BrariVan.Synapse.Timers
{
    /// <summary>
    /// The server's clock and periodic timers.
    /// </summary>
    public interface ITimeService
    {
        DateTimeOffset UtcNow { get; }

        /// <summary>
        /// Calls back every period, first after the due time; a call never starts before the previous one ends.
        /// </summary>
        IDisposable StartNonOverlappingTimer(Action callback, long dueTimeMs, long periodMs);
    }
}
