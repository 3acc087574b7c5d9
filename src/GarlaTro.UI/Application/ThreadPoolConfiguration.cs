namespace GarlaTro.UI.Application
{
    using System.Threading;

    /// <summary>
    /// Shell defaults <see cref="ThreadPool"/> should be configured for better overall performance.
    /// </summary>
    internal sealed class ThreadPoolConfiguration
    {
        /// <summary>
        /// Application defaults minumal thread count.
        /// </summary>
        private readonly int _minThreads;

        /// <summary>
        /// Completion ports created by application.
        /// </summary>
        private readonly int _minCompletionPorts;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThreadPoolConfiguration"/> class.
        /// </summary>
        public ThreadPoolConfiguration()
        {
            // The defaults are captured once, at construction, so Reset restores these values even
            // after Configure has run.
            ThreadPool.GetMinThreads(out this._minThreads, out this._minCompletionPorts);
        }

        /// <summary>
        /// Configures <see cref="ThreadPool"/> for better performance.
        /// </summary>
        /// <returns>
        /// The current <see cref="ThreadPoolConfiguration"/> instance.
        /// </returns>
        public ThreadPoolConfiguration Configure()
        {
            // Only the worker-thread minimum is raised, to four times the captured default. For
            // example, a default of 8 becomes 32. The completion port minimum is left at its
            // default.
            ThreadPool.SetMinThreads(this._minThreads * 4, this._minCompletionPorts);
            return this;
        }

        /// <summary>
        /// Resets the change done by <see cref="Configure"/> method.
        /// </summary>
        /// <returns>
        /// The current <see cref="ThreadPoolConfiguration"/> instance.
        /// </returns>
        public ThreadPoolConfiguration Reset()
        {
            // This restores the values captured at construction, not any minimum set in the
            // meantime by other code.
            ThreadPool.SetMinThreads(this._minThreads, this._minCompletionPorts);
            return this;
        }
    }
}
