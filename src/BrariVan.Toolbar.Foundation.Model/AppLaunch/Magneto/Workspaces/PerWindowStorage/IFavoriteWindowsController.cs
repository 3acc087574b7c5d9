/*
 * Declares pinning, unpinning and reordering of pinned windows. Each operation is keyed by a
 * window UiKey, and pinning and reordering also take the full map of storable windows.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface IFavoriteWindowsController
	{
		PinnedDto PinWindow(IDictionary<UiKey, StorableWindow> storableWindows, UiKey windowId);
		StorableWindow UnpinWindow(UiKey windowId, StorableWindow storableWindow);
		/// <summary>
		/// Returns a dictionary of PinnedDto by window id rather than a single value, so one
		/// reorder can carry pinned data for more than one window.
		/// </summary>
		Dictionary<UiKey, PinnedDto> ChangeWindowPinnedOrder(IDictionary<UiKey, StorableWindow> storableWindows, UiKey windowId, int newPinnedIndex);
	}
}
