/*
 * Contract that applies pinned states to windows. The dictionary maps each window key to its new
 * pinned DTO.
 */
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IUpdatePinnedStateCommand
    {
        void Execute(IWorkspaceManagerState state, IDictionary<UiKey, PinnedDto> updatedWindowsPinnedStates);
    }
}
