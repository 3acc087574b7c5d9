using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Threading
{
    /// <summary>
    /// A common class for all variations of task caches.
    /// </summary>
    public abstract class TaskCache
    {
        /// <summary>
        /// The log.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger<TaskCache>();
    }
}
