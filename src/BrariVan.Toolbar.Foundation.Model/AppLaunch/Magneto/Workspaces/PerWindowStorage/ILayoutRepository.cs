/*
 * Declares the asynchronous persistence contract for named layouts, each identified by a UiKey. It
 * covers initializing storage, loading the current layout or all layouts, tracking which one is
 * current, and creating, saving, renaming, deleting and copying layouts. It also covers archiving,
 * usage history and the saved window ids of a layout.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public  interface ILayoutRepository
	{
		Task Initialize();
		Task UpdateSavedLayout(UiKey[] windowIds);
		Task<LayoutDto> LoadCurrentLayout();
		Task<LayoutDto[]> LoadAllLayouts();

		Task<UiKey> GetCurrentLayoutId();

		Task SetCurrentLayout(UiKey id);

		Task<LayoutDto> CreateLayout(UiKey id, string name);

		Task<LayoutDto> SaveLayout(LayoutDto layoutDto);
		Task<LayoutDto> RenameLayout(UiKey id, string name);

		Task DeleteLayout(UiKey id);
		Task<LayoutDto> CopyLayout(UiKey sourceLayoutId, UiKey targetLayoutId, string newLayoutName);
		/// <summary>
		/// An archived version can be restored two ways: as a copy under a new id and name, or in
		/// place over an existing layout id. Both return the resulting LayoutDto.
		/// </summary>
		Task<LayoutDto> RestoreLayoutFromArchiveAsCopy(LayoutArchiveVersionDto archivedVersion, UiKey newLayoutId, string newLayoutName);
		Task<LayoutDto> RestoreLayoutFromArchiveInPlace(LayoutArchiveVersionDto archivedVersion, UiKey layoutId);
		Task ArchiveCurrentStateAsync(string suffix);
		Task SetCurrentLayoutOpenedOn();
		Task<string[]> GetSavedLayoutWindowsIds(UiKey layoutId);
		Task<Dictionary<string, DateTime>> GetLayoutUsageHistory();
	}
}
