using System.Diagnostics;

namespace BrariVan.Toolbar.Foundation.Time
{
    /// <summary>
    /// Factory for creating timer/stopwatch instances.
    /// </summary>
    internal class TimerFactory : ITimerFactory
    {
        /// <summary>
        /// Creates a new stopwatch.
        /// </summary>
        public IStopwatch CreateStopwatch()
        {
            // The stopwatch is created stopped, so callers must call Start before Elapsed grows.
            return new StopwatchAdapter(new Stopwatch());
        }
    }
}
