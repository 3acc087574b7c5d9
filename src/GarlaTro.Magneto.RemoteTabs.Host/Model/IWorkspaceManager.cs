/*
 * Declares the workspace operations. They cover opening windows, tabs and areas; dumping, saving,
 * closing and exiting; renaming, sharing and force-deleting running or saved windows; and
 * requesting delete, switch, rename or save-as of named layouts. Close methods for windows and
 * tabs take a force flag.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using System.Collections.Generic;
	using System.Threading.Tasks;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
	using GarlaTro.UI.Windows;

	internal interface IWorkspaceManager {

		Task<WindowReadyDto[]> OpenWindows(OpenWindowsRequest openWindowsRequest);
		Task<OpenNewAreaResponse> OpenNewTab(TabDto newTab, UiKey nextTo, AppInfo appInfo);
		Task<OpenNewAreaResponse> OpenNewArea(OpenNewAreaRequest request);
		Task<WindowLayoutData[]> Dump();
		Task CloseWorkspace();
		Task SaveWorkspace();
		Task<bool> ExitWorkspaceWithConfirmation(bool requestShutdown);
		void UpdatePinnedState(IDictionary<UiKey, PinnedDto> updatedWindowsPinnedStates);
		void RegisterAreaAppType(UiKey areaId, AppInfo appInfo);
		Task SaveWindow(UiKey windowId);
		void ForceDeleteWindows(UiKey[] windowIds);
		void CloseWindow(UiKey windowId, bool force);
		void CloseTab(UiKey areaId, bool force);
		void CloseOtherTabs(UiKey areaId, bool force);
		/// <summary>
		/// Renaming a running or a saved window is asynchronous and yields a string.
		/// </summary>
		Task<string> RenameRunningWindow(UiKey windowId);
		void ShareWindow(UiKey windowId);
		Task<string> RenameSavedWindow(UiKey windowId);
		void ShareSavedWindow(UiKey windowId, WindowLayoutData savedWindowLayout);
		void UpdateLayouts(IDictionary<UiKey, string> newLayouts);
		void SetCurrentLayout(UiKey id, string name);

		/// <summary>
		/// parentWindowId is nullable, so layout requests can be made with no parent window. Of
		/// these requests, only RequestLayoutDelete can be awaited.
		/// </summary>
		Task RequestLayoutDelete(UiKey id, UiKey? parentWindowId);
		void RequestLayoutSwitch(UiKey? layoutId, UiKey? parentWindowId);
		void RequestLayoutRename(UiKey id, UiKey? parentWindowId);
		void RequestLayoutSaveAs(UiKey id, UiKey? parentWindowId);
		void ShareSavedLayout(UiKey layoutId, WindowLayoutData[] layoutWindows);
		void ShareRunningLayout(IWindow parentWindow);
		void ReloadLayout();
	}
}
