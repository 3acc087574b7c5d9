using System;
using System.Diagnostics;

namespace BrariVan.Toolbar.Foundation.Time
{
    /// <summary>
    /// Adapter to make <see cref="Stopwatch"/> compatible with <see cref="IStopwatch"/>.
    /// </summary>
    internal class StopwatchAdapter : IStopwatch
    {
        /// <summary>
        /// Every call goes straight to this wrapped instance, so the adapter holds no timing state
        /// of its own.
        /// </summary>
        private readonly Stopwatch _stopwatch;

        /// <summary>
        /// Initializes a new instance of StopwatchAdapter.
        /// </summary>
        public StopwatchAdapter(Stopwatch stopwatch)
        {
            _stopwatch = stopwatch;
        }

        /// <summary>
        /// Starts the stopwatch.
        /// </summary>
        public void Start()
        {
            _stopwatch.Start();
        }

        /// <summary>
        /// Stops the stopwatch.
        /// </summary>
        public void Stop()
        {
            _stopwatch.Stop();
        }

        /// <summary>
        /// Gets the elapsed time.
        /// </summary>
        public TimeSpan Elapsed => _stopwatch.Elapsed;

        /// <summary>
        /// Disposes the stopwatch (stops it).
        /// </summary>
        public void Dispose()
        {
            // Disposing only stops the stopwatch; Elapsed stays readable afterwards and Start can
            // resume it.
            _stopwatch.Stop();
        }
    }
}
