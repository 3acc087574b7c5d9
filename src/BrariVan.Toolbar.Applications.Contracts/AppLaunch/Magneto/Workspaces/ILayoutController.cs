/*
 * Contract for managing Magneto layouts: initializing, keeping the running layout updated, saving,
 * and creating, renaming, copying, switching, deleting or restoring archived layouts by UiKey.
 * RevertLayout returns an IOpeningWindowsState whose tasks track the windows as they reopen. The
 * controller also exposes the saved windows per layout, a usage history mapping strings to times,
 * and a suggested layout id.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using MagnetoServices = GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Shell.Contracts.Modularity;
using System;
using System.Collections.Generic;
using DSADataAccessAnalytic = BrariVan.Toolbar.DataAccess.Analytic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface ILayoutController
    {
        void CancelSavingLayout();
        /// <summary>
        /// restoreLayout defaults to true, so callers must pass false explicitly to initialize
        /// without it.
        /// </summary>
        Task Initialize(bool restoreLayout = true);
        /// <summary>
        /// force defaults to false; only callers that pass true request a forced update.
        /// </summary>
        Task UpdateRunningLayout(bool force = false);
        Task SaveLayoutFinally();
        Task<LayoutPairDto> GetCurrentLayoutWindows();
        Task<LayoutPairDto> GetAllWindows();
        Task<IOpeningWindowsState> RevertLayout();
        void PopulateAreaWithApp(UiKey areaId, string appKey);
        Task<LayoutDto> CreateLayout(string name);
        Task<LayoutDto> SaveLayout(LayoutDto layoutDto);
        Task<LayoutDto> SetCurrentLayout(UiKey id);
        Task<LayoutDto> RenameLayout(UiKey id, string name);
        Task ChangeCurrentLayoutName(string name);
        Task LayoutDeleted(UiKey id);
        Task<LayoutDto> CopyLayout(UiKey id, string newLayoutName);
        Task RestoreLayoutFromArchive(UiKey layoutId, LayoutArchiveVersionDto archivedVersion);
        Task<WindowLayoutItem[]> GetSavedLayoutWindows(UiKey layoutId);
        Task<Dictionary<string, DateTime>> GetLayoutUsageHistory();
        Task<UiKey> GetSuggestedLayoutId();
    }
}
