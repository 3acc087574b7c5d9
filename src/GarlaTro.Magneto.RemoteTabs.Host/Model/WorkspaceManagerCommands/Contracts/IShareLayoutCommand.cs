/*
 * Contract for sharing layouts, windows and tabs. ShareCurrentLayout works through the state
 * interface, while the running-tab and running-window variants take the concrete WorkspaceManager.
 * The saved-window and saved-layout variants take already stored layout data and no manager at
 * all.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Windows;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IShareLayoutCommand
    {
        Task ShareCurrentLayout(IWorkspaceManagerState state, IWindow parentWindow);
        Task ShareRunningTab(WorkspaceManager state, IWindow parentWindow, UiKey tabIdToShare);
        Task ShareRunningWindow(WorkspaceManager state, IWindow parentWindow, UiKey windowIdToShare);
        Task ShareSavedWindow(UiKey windowIdToShare, WindowLayoutData savedWindowLayout);
        Task ShareSavedLayout(UiKey layoutId, WindowLayoutData[] layoutWindows);
    }
}
