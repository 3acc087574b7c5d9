/*
 * Contract that shows a ribbon window for the given launch context request.
 */
using GarlaTro.Magneto.UI;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IShowRibbonWindowCommand
    {
        void Execute(NewRibbonWindowLaunchContextRequestDto request);
    }
}
