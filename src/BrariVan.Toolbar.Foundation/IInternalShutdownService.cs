using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Ends the toolbar for the given reason, running the given actions before the shutdown steps
    /// and before the process exits.
    /// </summary>
    public interface IInternalShutdownService
    {
        Task ShutdownAsync(ShutdownReason shutdownReason, Func<Task> actionBeforeShutdownSteps = null, Func<Task> actionBeforeExit = null);
    }
}
