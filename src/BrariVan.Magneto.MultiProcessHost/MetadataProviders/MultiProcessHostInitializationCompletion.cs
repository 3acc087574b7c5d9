/*
 * Signals that the multi process host has finished initializing. Building an instance writes an
 * info log entry and marks the current sub-process as initialized, and all of this happens in the
 * constructor.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Processes;
using GarlaTro.Magneto.UI;

namespace BrariVan.Magneto.MultiProcessHost.MetadataProviders
{
    internal sealed class MultiProcessHostInitializationCompletion
    {
        private static readonly ILog Logger = LogManager.GetLogger<MultiProcessHostInitializationCompletion>();

        public MultiProcessHostInitializationCompletion(MagnetoPrerequisites initializationCompletedPrerequisite)
        {
            Logger.InfoFormat("Multi process host initialized");

            // Notify the parent that the process is now initialized
            new SubProcessInitializeMarker().MarkAsInitialized();
        }
    }
}
