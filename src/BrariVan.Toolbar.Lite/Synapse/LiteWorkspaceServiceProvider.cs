/*
 * Narrows the inherited workspace provider for Lite. The saving and pinning overrides only log a
 * warning and return, so none of these requests goes on to the workspace manager through this
 * class. Every member that is not overridden keeps the base behaviour.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders;

namespace BrariVan.Toolbar.Lite.Synapse
{
    /// <summary>
    /// Lite opens, activates and closes windows like the toolbar, but keeps no saved or pinned
    /// windows: those requests are logged and dropped.
    /// </summary>
    internal sealed class LiteWorkspaceServiceProvider : WorkspaceServiceProvider
    {
        public LiteWorkspaceServiceProvider(IWorkspaceManager workspaceManager, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
            : base(workspaceManager, autopushAnalyticServiceClient)
        {
        }

        public override Task<IEnumerable<UiKey>> SaveWindows(UiKey[] windowIds)
        {
            Log.Warn("Windows can't be saved from NG Lite");
            // Answers with an empty, already completed sequence rather than null, so callers that
            // enumerate the saved keys see zero windows and need no null check.
            return Task.FromResult(Enumerable.Empty<UiKey>());
        }

        public override void SaveWorkspace(UiKey workspaceId)
        {
            Log.Warn("Workspace can't be saved from NG Lite");
        }

        /// <summary>
        /// Pin, unpin and reorder change no window state here; each only leaves a warning in the
        /// log.
        /// </summary>
        public override void PinWindow(UiKey windowId)
        {
            Log.Warn("Windows can't be pinned from NG Lite");
        }

        public override void UnpinWindow(UiKey windowId)
        {
            Log.Warn("Windows can't be unpinned from NG Lite");
        }

        public override void ChangeWindowPinnedOrder(UiKey windowId, int newPinnedIndex)
        {
            Log.Warn("Pinned windows can't be reordered from NG Lite");
        }
    }
}
