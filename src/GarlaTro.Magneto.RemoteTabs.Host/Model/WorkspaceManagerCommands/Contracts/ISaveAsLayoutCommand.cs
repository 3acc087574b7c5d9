/*
 * Contract that saves the workspace under a layout key, with a parent window for any dialog.
 */
using System.Threading.Tasks;
using GarlaTro.UI.Windows;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface ISaveAsLayoutCommand
    {
        Task Execute(UiKey layoutId, IWindow parentWindow, IWorkspaceManagerState state);
    }
}
