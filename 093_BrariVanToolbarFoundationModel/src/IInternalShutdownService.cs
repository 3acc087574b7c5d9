using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Foundation.Model
{
    /// <summary>
    /// Ends the toolbar without asking: runs the shutdown steps, then exits the process.
    /// </summary>
    public interface IInternalShutdownService
    {
        /// <summary>
        /// actionBeforeShutdownSteps runs before the ordered shutdown steps, actionBeforeExit just
        /// before the application exits.
        /// </summary>
        Task ShutdownAsync(ShutdownReason shutdownReason, Func<Task> actionBeforeShutdownSteps = null, Func<Task> actionBeforeExit = null);
    }
}
