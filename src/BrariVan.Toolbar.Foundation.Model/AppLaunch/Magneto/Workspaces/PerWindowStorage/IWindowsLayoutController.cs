/*
 * Declares the central controller for per-window layouts. It registers running windows with their
 * saved counterparts, updates and saves them singly or in bulk, and closes, removes and runs them.
 * It also reacts to UI changes such as titles, active state, window state, docking and tab moves.
 * Further members answer queries over running and saved windows and area-to-app-key mappings, and
 * handle pinning. Most saving and loading members return tasks, while the UI change handlers are
 * synchronous.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Workspaces;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface IWindowsLayoutController
	{
		bool RegisterWindow(WindowLayoutItem running, WindowLayoutItem saved);
		Task UpdateAndSaveWindow(WindowLayoutData windowLayoutItem);
		Task BulkUpdateAndSaveWindows(WindowLayoutData[] windowLayoutItems);
		Task BulkSaveWindows(HashSet<UiKey> windowIds);
		Task BulkUpdateRunningWindows(WindowLayoutItem[] windowLayoutItems, bool force);
		Task CloseAndDiscardWindow(UiKey windowId);
		Task CloseAndSaveWindow(WindowLayoutData updatedLayout);
		Task RemoveWindow(UiKey windowId);
		Task RemoveWindows(UiKey[] windowIds);
		void RemoveTab(UiKey windowId, UiKey tabId);
		void AddAreaToWindow(UiKey windowId, WindowDto updatedWindowLayout, UiKey areaId, string appKey);
		void PopulateAreaWithApp(UiKey areaId, string appKey);
		void PopulateAreaWithContexts(UiKey areaId, IImmutableSet<PlexusContextDto> contextIds);
		WindowLayoutItem RunWindow(UiKey windowId);
		Task<StorableWindow[]> LoadAllWindows();
		Task<WindowLayoutItem[]> GetRunningWindows();
		Task DeleteAllRunningWindows();
		/// <summary>
		/// DockWindow and MoveTabsBetweenWindows share one shape: all running window DTOs, the
		/// moving window's id, the target window's id and the ids of the moved tabs.
		/// </summary>
		void DockWindow(WindowDto[] allRunningWindowDtos, UiKey dockedWindowId, UiKey targetWindowId, UiKey[] movedTabIds);
		void MoveTabsBetweenWindows(WindowDto[] allRunningWindowDtos, UiKey sourceWindowId, UiKey targetWindowId, UiKey[] movedTabIds);
		bool AreSavedWindowsLayoutsChanged(WindowLayoutData[] runningWindowsStates);
		void WindowTitleChanged(UiKey windowId, string newTitle);
		void TabTitleChanged(UiKey windowId, UiKey tabId, string newTitle);
		void WindowActiveChanged(UiKey windowId, bool isActive);
		/// <summary>
		/// Unlike WindowActiveChanged, the tab-level handler returns a bool, as WindowStateChanged
		/// does.
		/// </summary>
		bool TabActiveChanged(UiKey windowId, UiKey tabId, bool isActive);
		void RunningLayoutChanged(WindowDto[] runningWindows);
		Task<IEnumerable<WindowLayoutItem>> TranslateRunningWindows(IEnumerable<WindowLayoutData> runningWindows);
		IEnumerable<WindowLayoutItem> GetSavedWindows(Predicate<WindowLayoutItem> filter);
		/// <summary>
		/// Takes a selector over saved windows and a change action that itself returns a bool, and
		/// reports a bool overall.
		/// </summary>
		bool TryUpdateSavedWindow(Func<WindowLayoutItem, bool> windowSelector, Func<WindowLayoutItem, bool> changeAction);
		WindowLayoutItem GetWindowToRun(UiKey windowId);
		void PopulateRunningAreaWithTags(UiKey areaId, IImmutableSet<string> tags);
		/// <summary>
		/// Pinning here takes only a window id, whereas IFavoriteWindowsController also needs the
		/// map of storable windows. UnpinWindow here returns nothing.
		/// </summary>
		PinnedDto PinWindow(UiKey windowId);
		void UnpinWindow(UiKey windowId);
		IDictionary<UiKey, PinnedDto> ChangeWindowPinnedOrder(UiKey windowId, int newPinnedIndex);
		Task RenameWindows(IDictionary<UiKey, WindowTitles> renamedWindows);
		UiKey[] GetAllRunningWindowsIds();
		Dictionary<UiKey, string> GetAreaToAppKeyMappings(IEnumerable<UiKey> windowIds);
		Task<bool> IsRunningLayoutNeedToBeSaved(WindowLayoutData[] runningWindows);
		/// <summary>
		/// The caller supplies a function from a WindowDto and TabDto to T, and the results come
		/// back in a dictionary keyed by UiKey.
		/// </summary>
		Dictionary<UiKey, T> GetRunningTabsInfoByIds<T>(HashSet<UiKey> tabIds, Func<WindowDto, TabDto, T> getInfoFunc);
		WindowLayoutItem[] CleanupMissingAreas(WindowLayoutItem[] windowLayouts);
		/// <summary>
		/// Uses the WPF System.Windows.WindowState enum, so implementers depend on WPF types.
		/// </summary>
		bool WindowStateChanged(UiKey windowId, System.Windows.WindowState windowState);
		string[] GetAppKeysByAreasIds(IEnumerable<string> areaIds);
		string[] GetAllRunningAppKeys();
		void RunWindows(UiKey[] windowIds);
		void CloseLayout();
		void TouchOpeningWindows(IEnumerable<UiKey> openingWindowIds);
		/// <summary>
		/// Both members take a layout id and asynchronously return WindowLayoutItem values. The
		/// first reads by string window ids, and the second translates WindowLayoutData.
		/// </summary>
		Task<IEnumerable<WindowLayoutItem>> GetSavedLayoutWindows(UiKey layoutId, string[] windowsIds);
		Task<IEnumerable<WindowLayoutItem>> TranslateSavedLayoutWindows(WindowLayoutData[] windows, UiKey layoutId);
	}
}
