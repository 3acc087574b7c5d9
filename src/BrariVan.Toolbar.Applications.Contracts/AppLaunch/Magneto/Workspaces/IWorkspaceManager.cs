/*
 * Contract for driving Magneto workspaces, windows, tabs and layouts, all identified by UiKey.
 * OpenNewTab and OpenNewArea return a WindowReadyDto. The merges, OpenWindows and LoadLayout
 * return an IOpeningWindowsState whose tasks report the requested, prepared and loaded stages.
 * Layout calls come in two kinds: the Request methods and ShareLayout return nothing, while
 * UpdateLayouts, SetCurrentLayout, LoadLayout, LoadNewLayout and LayoutSavedAs are awaitable.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using MagnetoServices = GarlaTro.Magneto.RemoteTabs.Contracts;
using MagnetoModel = GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using BrariVan.Toolbar.Foundation;
using BrariVan.Shell.Contracts.Modularity;
using DSADataAccessAnalytic = BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface IWorkspaceManager
    {
        void ActivateWindow(UiKey windowId);
        void DeleteWindow(UiKey windowId);
        void BringWorkspaceToFront(UiKey workspaceId);

        void SaveWorkspace();
        /// <summary>
        /// Returns a bool result asynchronously; requestShutdown is passed in by the caller on each
        /// exit.
        /// </summary>
        Task<bool> ExitWorkspace(bool requestShutdown);
        Task<IEnumerable<WindowLayoutData>> DumpWorkspaces();
        
        /// <summary>
        /// The new tab is placed relative to the UiKey nextTo, and appKey names the app it is
        /// opened for.
        /// </summary>
        Task<WindowReadyDto> OpenNewTab(TabDto tab, UiKey nextTo, string appKey);
        
        /// <summary>
        /// Placement depends on relativeTo, target and relativePercentage together, with
        /// keepHostSize as a separate choice about the host.
        /// </summary>
        Task<WindowReadyDto> OpenNewArea(TabDto area, UiKey relativeTo, bool keepHostSize, int relativePercentage, NewAreaTarget target, string appKey);
        
        /// <summary>
        /// size is a WPF System.Windows.Size; maximized and isTopmost default to false.
        /// </summary>
        Task OpenNewWindow(UiKey newTabAreaId, System.Windows.Size size, string title, BrariVan.Toolbar.DataAccess.Analytic.LaunchReferrer launchReferrer, string appKey, bool maximized = false, bool isTopmost = false);
        
        /// <summary>
        /// Both mapping arrays pair an area key string with either an app key or an inner layout
        /// string.
        /// </summary>
        Task<IOpeningWindowsState> MergeWorkspace(
            WorkspaceDto workspaceDto,
            KeyValuePair<string, string>[] areaToAppKeyMapping,
            KeyValuePair<string, string>[] areaToInnerLayoutMap,
            DSADataAccessAnalytic.LaunchReferrer referrer);

        Task OnWindowsReady(WindowReadyDto[] windows);

        Task OnNewTabPrepared(UiKey newTabAreaId, bool activate);

        Task<IOpeningWindowsState> OpenWindows(OpenWindowsRequest request, BrariVan.Toolbar.DataAccess.Analytic.LaunchReferrer referrer);

        void OpenSavedDesktopLayout();

        void SetRibbonWindowAvailabilityStatus(RibbonWindowAvailabilityStatus status);
        Task<WindowDto> GetWindowToRun(UiKey windowId);
        void PinWindow(UiKey windowId);
        void UnpinWindow(UiKey windowId);
        void ChangeWindowPinnedOrder(UiKey windowId, int newPinnedIndex);

        /// <summary>
        /// Takes an array of window ids and returns the UiKeys produced by saving them.
        /// </summary>
        Task<IEnumerable<UiKey>> SaveWindows(UiKey[] windowIds);
        void RegisterNewAppInArea(UiKey areaId, string appKey);
        void SetSecondaryLoginMagnetoUiState(SecondaryLoginStatusDto statusDto);
        /// <summary>
        /// Each tuple pairs a window layout item with a WindowOpenType saying whether to open it as
        /// running, saved, or both.
        /// </summary>
        Task<IOpeningWindowsState> MergeWindows(List<Tuple<WindowLayoutItem, WindowOpenType>> windows);
        void ForceDeleteWindows(UiKey[] windowIds);
        /// <summary>
        /// The force flag on close calls lets callers choose; ForceDeleteWindows takes no flag.
        /// </summary>
        void CloseWindow(UiKey windowId, bool force);
        void SetRunningWindowsEnabledState(bool isEnabled);
        void CloseTab(UiKey areaId, bool force);
        void CloseOtherTabs(UiKey areaId, bool force);
        void ShareWindow(UiKey windowId, bool isRunning);
        void RenameWindow(UiKey windowId, bool isRunning);
        Task UpdateLayouts(IDictionary<UiKey, string> layouts);
        Task SetCurrentLayout(UiKey id, string name);
        Task<IOpeningWindowsState> LoadLayout(UiKey id);
        Task LoadNewLayout(string name);
        /// <summary>
        /// Returns a UiKey for the layout saved under saveAsName.
        /// </summary>
        Task<UiKey> LayoutSavedAs(UiKey id, string saveAsName);
        void RequestLayoutSwitch(UiKey id);
        void RequestLayoutSaveAs(UiKey id);
        void RequestLayoutRename(UiKey id);
        void RequestLayoutDelete(UiKey id);
        void ShareLayout(UiKey id);
        void RequestLayoutReload();
    }
}
