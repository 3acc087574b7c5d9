/*
 * Declares regeneration of ids for one window layout, including its tabs, or for an array of
 * layouts. It also declares duplicate repair for saved and for running storable windows, each
 * returning an array of UiKey.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface ILayoutDeduplicator
	{
		WindowLayoutItem RegenerateWindowTabsIds(WindowLayoutItem windowLayout);
		WindowLayoutItem[] RegenerateIds(WindowLayoutItem[] windowLayouts);
		UiKey[] FixPossibleSavedWindowsDuplicates(StorableWindow[] windows);
		UiKey[] FixPossibleRunningWindowsDuplicates(StorableWindow[] windows);
	}
}
