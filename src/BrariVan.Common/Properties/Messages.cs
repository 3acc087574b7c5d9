/*
 * Holds the log message formats as properties that return constant texts, and callers fill the
 * numbered placeholders through string formatting.
 */
namespace BrariVan.Common.Properties
{
    /// <summary>
    /// The texts of this part's log messages.
    /// </summary>
    internal static class Messages
    {
        internal static string BackgroundThreadDispatcherFinishesTaskLogMessage => "Background thread dispatcher finished the task '{0}'.";

        internal static string BackgroundThreadDispatcherStartsTaskLogMessage => "Background thread dispatcher starts the task '{0}'.";

        /// <summary>
        /// {0} takes the running tasks as one value that the caller has already formatted.
        /// </summary>
        internal static string BackgroundThreadsCannotBeStoppedLogMessage => "Background threads cannot be stopped; running tasks: {0}.";

        internal static string ExceptionInBackgroundThreadLogMessage => "An exception occurred in the background thread while running '{0}'.";

        internal static string InstrumentationIsNotAvailableLogMessage => "Instrumentation is not available.";

        internal static string ObjectFinalizationFailedLogMessage => "An object was not finalized in time: {0} ({1}).";

        /// <summary>
        /// Four placeholders, in order: start time, duration in milliseconds, operation text and
        /// thread.
        /// </summary>
        internal static string OperationLogMessage => "Operation started at {0}, took {1} ms: {2} (thread {3}).";
    }
}
