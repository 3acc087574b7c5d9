/*
 * Declares asynchronous storage of storable windows. Separate operations handle the whole record,
 * its saved part and its running part, each available singly or in bulk. LoadAll yields pairs
 * keyed by string, while the delete operations take UiKey ids.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface IStorableWindowRepository
	{
		Task<IEnumerable<KeyValuePair<string, StorableWindow>>> LoadAll();
		Task Save(StorableWindow storableWindow);
		Task UpdateSaved(WindowLayoutItem savedWindow);
		Task DeleteRunning(UiKey windowId);
		Task Delete(UiKey windowId);
		Task BulkDeleteRunning(IEnumerable<UiKey> windowIds);
		Task BulkUpdateRunning(IEnumerable<StorableWindow> storableWindows);
		Task BulkSave(IEnumerable<StorableWindow> storableWindows);
		Task BulkDelete(IEnumerable<UiKey> windowIds);
		Task UpdateSavedWindowDto(StorableWindow storableWindow);
		Task BulkUpdateSavedWindowDtos(IEnumerable<StorableWindow> storableWindows);
		Task SetSavedWindowsOpenedOn(IEnumerable<UiKey> savedWindowIds);

		/// <summary>
		/// Loads only the listed window ids of one layout and returns them in a dictionary keyed by
		/// string rather than UiKey.
		/// </summary>
		Task<IDictionary<string, StorableWindow>> LoadSavedLayoutWindows(UiKey layoutId, string[] windowsIds);
	}
}
