/*
 * Contract that renames a window and returns the resulting title. Flags can force the dialog and
 * say whether the window is saved.
 */
using System.Threading.Tasks;
using GarlaTro.UI.Windows;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IRenameWindowCommand
    {
        Task<string> Execute(UiKey windowId, string title, IWindow parentWindow, bool forceUserDialog, bool isSaved);
    }
}
