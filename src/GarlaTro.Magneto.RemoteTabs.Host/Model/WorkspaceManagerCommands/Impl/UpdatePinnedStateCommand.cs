/*
 * Applies new pinned orders to open windows and to the active workspace context. Each dictionary
 * entry's window component controller is resolved and given its order; keys that don't resolve are
 * skipped. Then, under the workspace-context sync root, the active context takes the whole
 * dictionary and rebuilds its menu.
 */
using System.Collections.Generic;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    class UpdatePinnedStateCommand : IUpdatePinnedStateCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<UpdatePinnedStateCommand>();
        private readonly IUiRepository _uiRepository;

        public UpdatePinnedStateCommand(IUiRepository uiRepository)
        {
            _uiRepository = uiRepository;
        }

        public void Execute(IWorkspaceManagerState state, IDictionary<UiKey, PinnedDto> updatedWindowsPinnedStates)
        {
            Logger.InfoFormat("Executing UpdatePinnedStateCommand for {0} windows", updatedWindowsPinnedStates.Count);
            foreach (var updatedWindowsPinnedState in updatedWindowsPinnedStates)
            {
                if (_uiRepository.TryResolveController(updatedWindowsPinnedState.Key, out IMagnetoWindowComponentController controller))
                {
                    // A null dto passes a null order to the controller.
                    controller.SetPinnedOrder(updatedWindowsPinnedState.Value?.Order);
                }
            }

            // Controllers are updated outside the lock; only getting the active context, updating
            // it and refreshing its menu are held together under the shared sync root.
            lock (state.GetWorkspaceContextSyncRoot())
            {
                var workspaceContext = state.GetActiveWorkspaceContext();
                workspaceContext.UpdatePinnedState(updatedWindowsPinnedStates);

                // refresh workspace context menu
                workspaceContext.RefreshWorkspaceMenu();
            }
        }
    }
}
