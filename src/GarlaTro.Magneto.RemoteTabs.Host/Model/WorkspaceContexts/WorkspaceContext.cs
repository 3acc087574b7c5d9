/*
 * Keeps the state of one workspace: the saved (unloaded) windows, the ids of running windows and
 * tabs, the layout id-to-name map with its active layout, and the mappings from area to app type
 * and from app type to app details. RefreshWorkspaceMenu reads all of this. It turns the running
 * windows, resolved through the UI repository, and the saved windows that are not running into a
 * LayoutMenuDto, then hands that menu to each running window on the background scheduler. The
 * other public members only change stored state, so the menu that windows see reflects those
 * changes only after the next RefreshWorkspaceMenu call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Controls;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.UI;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;

internal class WorkspaceContext
{
    private static readonly ILog Logger = LogManager.GetLogger<WorkspaceContext>();

    /// <summary>
    /// Filled with WorkspaceName and trimmed in RebuildMenu, so a workspace named "Sales" gets the
    /// menu title "Sales VIEWS".
    /// </summary>
    private const string SetsMenuTitleFormat = "{0} VIEWS";
    private readonly IUiRepository _uiRepository;
    private readonly IRemoteViewsController _remoteViewsController;
    private readonly TaskScheduler _backgroundTaskScheduler;
    private readonly IVisualUtilities _visualUtilities;

    /// <summary>
    /// Filled by RegisterAreaAppType and MergeAreaAppDetails; a window's app types are found by
    /// looking up the area id of each of its tabs here.
    /// </summary>
    private readonly Dictionary<UiKey, string> _areaIdToAppTypes = new();
    /// <summary>
    /// Keyed by app type string; each value holds the display name, the raw icon bytes and the
    /// decoded normal and grayscale icons.
    /// </summary>
    private readonly Dictionary<string, AppDetails> _appTypesDictionary = new();

    /// <summary>
    /// Holds every known layout, including the active one; SetCurrentLayout and UpdateLayouts add
    /// or rename entries, DeleteLayout removes them.
    /// </summary>
    private readonly Dictionary<UiKey, string> _layoutIdToLayoutNameMap = new();
    /// <summary>
    /// Most mutators replace this array with a new one, but MarkSavedWindowAsUnloaded and
    /// UpdatePinnedState change the WindowDto objects inside it in place.
    /// </summary>
    private WindowDto[] _savedWindows = [];
    /// <summary>
    /// Stays UiKey.Empty until SetCurrentLayout is called, so GetCurrentLayout warns and returns an
    /// empty pair before then.
    /// </summary>
    private UiKey _activeLayoutId = UiKey.Empty;

    public WorkspaceContext(
        string workspaceName,
        IRemoteViewsController remoteViewsController,
        IUiRepository uiRepository,
        TaskScheduler backgroundTaskScheduler,
        IVisualUtilities visualUtilities)
    {
        _uiRepository = uiRepository;
        WorkspaceName = workspaceName;

        _remoteViewsController = remoteViewsController;
        _backgroundTaskScheduler = backgroundTaskScheduler;
        _visualUtilities = visualUtilities;

        RunningWindowIds = new HashSet<UiKey>();
        RunningTabIds = new HashSet<UiKey>();
    }

    #region WorkspaceMenu

    /// <summary>
    /// The menu is rebuilt synchronously on the calling thread and stored in Menu before
    /// propagation is scheduled, so Menu is already current when this method returns, even though
    /// the windows receive it later.
    /// </summary>
    public void RefreshWorkspaceMenu()
    {
        Logger.InfoFormat("Refreshing menu for: {0}", WorkspaceName);
        RebuildMenu();
        
        if (Menu is not null)
        {
            Logger.InfoFormat("Active menu set is: {0}", Menu.ActiveWindowTitle);
        }
        else
        {
            Logger.InfoFormat("No menu for workspace: {0} is calculated", WorkspaceName);
        }

        // then notify running windows
        PropagateWorkspaceMenu();
    }

    private void PropagateWorkspaceMenu()
    {
        // RunningWindowIds is a public mutable set and Menu can be replaced by a later refresh, so
        // both are copied here; the background task then delivers exactly this menu to exactly
        // these windows.
        var windowsSnapshot = RunningWindowIds.ToArray();
        var menu = Menu; // capture state

        // The returned task is not kept, so the caller neither waits for delivery nor sees its
        // outcome.
        Task.Factory.StartNew(() =>
                {
                    foreach (var wid in windowsSnapshot)
                    {
                        // A window that cannot be resolved, or that is not a menu acceptor, is
                        // skipped with a warning; delivery to the remaining windows continues.
                        if (!_uiRepository.TryResolveController<IWindow>(wid, out var window))
                        {
                            Logger.WarnFormat(
                                "Cannot resolve IWindow for window '{0}'. Menu propagation failed",
                                wid);
                            continue;
                        }

                        if (window is not IWorkspaceMenuAcceptor acceptor)
                        {
                            Logger.WarnFormat(
                                "Window '{0}' is not an IWorkspaceMenuAcceptor instance. Menu propagation failed",
                                wid);
                            continue;
                        }

                        acceptor.AcceptWorkspaceMenu(menu);
                    }
                }, CancellationToken.None,
                TaskCreationOptions.PreferFairness,
                _backgroundTaskScheduler);
    }

    private void RebuildMenu()
    {
        // Running windows with a blank or missing title are dropped, so they appear neither in
        // RunningWindows nor in MyWindows.
        var activeWindows = GetActiveWindowsForRunningWorkspace().Where(w => w != null && !string.IsNullOrWhiteSpace(w.Title)).ToArray();
        
        var runningWindowsSearchable = new HashSet<UiKey>(activeWindows.Select(w => w.WindowId));

        // Saved windows whose id is already running are left out, so each window appears once. For
        // example, running A and B with saved B and C gives MyWindows A, B (its running entry) and
        // C, ordered by title.
        IEnumerable<WindowMenuEntryDto> savedWindowsNotActive = _savedWindows
        .Where(w => !runningWindowsSearchable.Contains(w.WindowId))
        .Select(w =>
        {
            var appTypes = GetWindowAppTypeKeys(w);
            return new WindowMenuEntryDto
            {
                WindowId = w.WindowId,
                Title = w.Title,
                State = MagnetoWindowState.Unloaded,
                UnloadedOnEpochTimestamp = w.UnloadedOnEpochTimestamp.GetValueOrDefault(),
                OpenedOnEpochTimestamp = 0L,
                HasUnsavedChanges = false,
                IsPinned = w.Pinned != null,
                AppInfo = GetSingleAppInfo(appTypes),
                AppTypes = appTypes
            };
        });

        var myWindows = activeWindows.Concat(savedWindowsNotActive).OrderBy(w => w.Title).ToArray();

        var menu = new LayoutMenuDto
        {
            Title = string.Format(SetsMenuTitleFormat, WorkspaceName).Trim(),
            WorkspaceName = WorkspaceName,
            RunningWindows = activeWindows,
            MyWindows = myWindows,
            ActiveLayoutId = _activeLayoutId,
            Layouts = _layoutIdToLayoutNameMap
                .Select(kvp => new LayoutMenuEntryDto { Id = kvp.Key, Name = kvp.Value })
                .Cast<ILayoutMenuEntryDto>()
                .ToArray()
        };

        // The first running window in state Active wins; when there is none, the three
        // ActiveWindow fields keep their defaults.
        var activeWindow = activeWindows.FirstOrDefault(s => s.State == MagnetoWindowState.Active);

        if (activeWindow != null)
        {
            menu.ActiveWindowId = activeWindow.WindowId;
            menu.ActiveWindowTitle = activeWindow.Title;
            menu.ActiveWindowIsTopmost = activeWindow.IsTopmost;
        }
        
        Menu = menu;
    }

    /// <summary>
    /// A window is listed only when both its window controller and its Magneto component controller
    /// resolve; otherwise it becomes null and is filtered out. ToArray copies the id set before the
    /// lookups begin.
    /// </summary>
    private IEnumerable<WindowMenuEntryDto> GetActiveWindowsForRunningWorkspace() =>
        RunningWindowIds
            .ToArray()
            .Select(wid =>
            {
                if (_uiRepository.TryResolveController<ISafeWindowController>(wid, out var wc) &&
                    _uiRepository.TryResolveController<IMagnetoWindowComponentController>(wid, out var wmc))
                {
                    var appTypes = GetRunningWindowAppTypeKeys(wmc);
                    return new WindowMenuEntryDto
                    {
                        WindowId = wid,
                        Title = wc.TitleSafe,
                        State = wc.IsActiveSafe ? MagnetoWindowState.Active : MagnetoWindowState.Inactive,
                        OpenedOnEpochTimestamp = wmc.OpenedOn,
                        UnloadedOnEpochTimestamp = 0L,
                        HasUnsavedChanges = wmc.IsChanged,
                        IsPinned = wmc.PinnedOrder.HasValue,
                        AppInfo = GetSingleAppInfo(appTypes),
                        AppTypes = appTypes,
                        IsTopmost = wc.IsTopmostSafe
                    };
                }

                return null;
            })
            .Where(w => w != null);

    public LayoutMenuDto Menu { get; private set; }
    #endregion

    #region Windows Info

    public HashSet<UiKey> RunningWindowIds { get; private set; }
    public HashSet<UiKey> RunningTabIds { get; private set; }

    public string WorkspaceName { get; private set; }

    public string GetWindowPostfix(UiKey windowId)
    {
        if (!_uiRepository.TryResolveController<IMagnetoWindowComponentController>(windowId, out var wmc))
            return WorkspaceName;

        _ = wmc.IsChanged;
        return WorkspaceName;
    }

    #endregion

    /// <summary>
    /// Incoming saved windows are checked against ids that are already saved or running; the
    /// accepted ones are appended. Duplicates within savedWindows itself are not checked against
    /// each other. Running windows are only filtered against RunningWindowIds and returned for the
    /// caller to act on; this method does not add them to RunningWindowIds.
    /// </summary>
    public WindowDto[] Merge(IEnumerable<WindowDto> savedWindows, IEnumerable<WindowDto> runningWindows,
        AreaAppDetails? areaAppDetails)
    {
        // merge app types from the saved window into our saved windows
        var existingWindowsSearchable = new HashSet<UiKey>(_savedWindows.Select(w => w.WindowId).Concat(RunningWindowIds));

        var savedWindowsToSet = savedWindows.Where(w =>
        {
            bool isNotExisting = !existingWindowsSearchable.Contains(w.WindowId);
            if (!isNotExisting)
            {
                Logger.WarnFormat(
                    "[Merging Open Window Request]: Skipping saved window: [{0}-{1}], because window with this id is already exits in Active or MyWindows",
                    w.WindowId, w.Title);
            }

            return isNotExisting;
        });
        

        _savedWindows = _savedWindows.Concat(savedWindowsToSet).ToArray();
        

        // The filter runs lazily, so its skip warnings are logged when ToArray runs at the end,
        // after the area details have been merged.
        var runningWindowsToSet = runningWindows.Where(w =>
        {
            bool isNotExisting = !RunningWindowIds.Contains(w.WindowId);
            if (!isNotExisting)
            {
                Logger.WarnFormat(
                    "[Merging Open Window Request]: Skipping running window: [{0}-{1}], because window with this id is already exits in Active windows",
                    w.WindowId, w.Title);
            }

            return isNotExisting;
        });

        // Merging the area and app details here lets the merged windows show app types and icons
        // on the next menu rebuild.
        MergeAreaAppDetails(areaAppDetails);

        return runningWindowsToSet.ToArray();
    }

    public void RegisterAreaAppType(UiKey areaId, AppInfo appInfo)
    {
        // A null AppInfo or a null app type is ignored, because the app type is the key for both
        // maps.
        if (appInfo == null || appInfo.AppType == null) return;

        SetAreaToAppTypeMapping(areaId, appInfo.AppType);
        AddOrUpdateAppInfo(appInfo);
    }

    public WindowDto FindSavedWindow(UiKey windowId) =>
        _savedWindows.FirstOrDefault(w => w.WindowId == windowId);

    /// <summary>
    /// Incoming windows replace saved ones with the same id and come first in the array; untouched
    /// saved windows follow. For example, existing [A1, B] and incoming [A2, C] give [A2, C, B].
    /// </summary>
    public void UpdateSavedWindows(IEnumerable<WindowDto> windows)
    {
        var newWindows = windows as WindowDto[] ?? windows.ToArray();
        var newWindowsSearchable = new HashSet<UiKey>(newWindows.Select(w => w.WindowId));
        _savedWindows = newWindows.Concat(_savedWindows.Where(w => !newWindowsSearchable.Contains(w.WindowId))).ToArray();
    }

    /// <summary>
    /// Changes the stored WindowDto in place; an unknown id does nothing.
    /// </summary>
    public void MarkSavedWindowAsUnloaded(UiKey windowId)
    {
        var window = _savedWindows.FirstOrDefault(w => w.WindowId == windowId);
        if (window != null)
        {
            window.IsUnloaded = true;
            window.UnloadedOnEpochTimestamp = DateTimeUnixTime.GetCurrentUnixTime();
        }
    }

    public void ClearSavedWindows()
    {
        _savedWindows = [];
    }

    public void RemoveSavedWindow(UiKey windowId) =>
        _savedWindows = _savedWindows.Where(sw => sw.WindowId != windowId).ToArray();

    public void RemoveSavedWindows(IEnumerable<UiKey> windowIds)
    {
        var windowsToRemoveSearchable = new HashSet<UiKey>(windowIds);
        _savedWindows = _savedWindows.Where(sw => !windowsToRemoveSearchable.Contains(sw.WindowId)).ToArray();
    }

    /// <summary>
    /// Only saved windows whose id appears in the dictionary change; ids in the dictionary with no
    /// saved window are ignored.
    /// </summary>
    public void UpdatePinnedState(IDictionary<UiKey, PinnedDto> updatedWindowsPinnedStates)
    {
        foreach (var window in _savedWindows)
        {
            if(updatedWindowsPinnedStates.TryGetValue(window.WindowId, out var pinnedState))
                window.Pinned = pinnedState;
        }
    }

    /// <summary>
    /// Adds or renames layouts but never removes any; layouts missing from newLayouts are kept.
    /// </summary>
    public void UpdateLayouts(IDictionary<UiKey, string> newLayouts)
    {
        foreach (var id in newLayouts.Keys)
        {
            _layoutIdToLayoutNameMap[id] = newLayouts[id];
        }
    }
    public void SetCurrentLayout(UiKey id, string name)
    {
        _layoutIdToLayoutNameMap[id] = name;
        _activeLayoutId = id;
    }

    /// <summary>
    /// If the active id is not in the map, for instance before SetCurrentLayout or after the active
    /// layout was deleted, this returns UiKey.Empty with a null name.
    /// </summary>
    public KeyValuePair<UiKey, string> GetCurrentLayout()
    {
        if (_layoutIdToLayoutNameMap.TryGetValue(_activeLayoutId, out var name))
            return new KeyValuePair<UiKey, string>(_activeLayoutId, name);

        Logger.WarnFormat("Trying to get current layout when it's not set or not found. CurrentLayoutId is: '{0}'", _activeLayoutId);
        return new KeyValuePair<UiKey, string>(UiKey.Empty, null!);
    }

    public string? GetLayoutName(UiKey id)
    {
        if (_layoutIdToLayoutNameMap.TryGetValue(id, out var name)) return name;

        Logger.WarnFormat("Trying to get name for unknown layout '{0}'", id);
        return null;
    }

    /// <summary>
    /// Removing the active layout leaves _activeLayoutId pointing at the removed id.
    /// </summary>
    public bool DeleteLayout(UiKey id) =>
        _layoutIdToLayoutNameMap.Remove(id);

    /// <summary>
    /// Details are returned only when a window maps to exactly one app type that has registered
    /// details. A window with zero or several app types, or with an unregistered type, gets null.
    /// </summary>
    private AppDetails GetSingleAppInfo(string[] appTypes)
    {
        if (appTypes.Length == 1)
        {
            _appTypesDictionary.TryGetValue(appTypes[0], out var appDetails);
            return appDetails;
        }

        return null;
    }

    private string[] GetWindowAppTypeKeys(WindowDto windowDto) =>
        GetDistinctAppTypesByAreas(windowDto.GetTabs().Select(t => t.AreaId));

    private string[] GetRunningWindowAppTypeKeys(IMagnetoWindowComponentController windowController) =>
        GetDistinctAppTypesByAreas(windowController.TabIds);

    /// <summary>
    /// Areas with no mapping are dropped and repeated app types are collapsed. For example, tabs in
    /// areas X, Y and Z, with X and Y both mapped to "a" and Z unmapped, give ["a"].
    /// </summary>
    private string[] GetDistinctAppTypesByAreas(IEnumerable<UiKey> areaIds) =>
        areaIds
            .Select(areaId =>
            {
                _areaIdToAppTypes.TryGetValue(areaId, out var appType);
                return appType;
            })
            .Where(appType => appType != null)
            .Distinct()
            .ToArray();

    private void SetAreaToAppTypeMapping(UiKey areaId, string appType)
    {
        if (_areaIdToAppTypes.ContainsKey(areaId))
            _areaIdToAppTypes[areaId] = appType;
        else
            _areaIdToAppTypes.Add(areaId, appType);
    }

    /// <summary>
    /// An existing AppDetails object is updated in place rather than replaced, so every menu entry
    /// that holds it sees the new name and icon.
    /// </summary>
    private void AddOrUpdateAppInfo(AppInfo appInfo)
    {
        if (_appTypesDictionary.ContainsKey(appInfo.AppType))
        {
            var existingAppDetails = _appTypesDictionary[appInfo.AppType];
            UpdateAppDetails(existingAppDetails, appInfo);
        }
        else
        {
            _appTypesDictionary.Add(appInfo.AppType, UpdateAppDetails(new AppDetails(), appInfo));
        }
    }

    private void MergeAreaAppDetails(AreaAppDetails? areaAppDetails)
    {
        if (areaAppDetails == null) return;

        foreach (var kvp in areaAppDetails.AreaIdToAppTypes.Where(kvp => kvp.Value != null))
            SetAreaToAppTypeMapping(kvp.Key, kvp.Value);

        foreach (var appInfo in areaAppDetails.AppTypesDictionary.Values.Where(i => i != null))
            AddOrUpdateAppInfo(appInfo);
    }

    private AppDetails UpdateAppDetails(AppDetails appDetails, AppInfo packedAppInfo)
    {
        if (packedAppInfo == null)
            return appDetails;

        // The app type and display name are always overwritten, even when the incoming display
        // name is null.
        appDetails.AppType = packedAppInfo.AppType;
        appDetails.DisplayName = packedAppInfo.DisplayName;


        // The icon is decoded again only when the incoming bytes are non-null and either no bytes
        // were stored or the bytes differ. A null incoming icon keeps the previous images.
        if ((appDetails.IconBytes == null && packedAppInfo.Icon != null) ||
            (appDetails.IconBytes != null && packedAppInfo.Icon != null &&
             !appDetails.IconBytes.SequenceEqual(packedAppInfo.Icon)))
        {
            appDetails.IconBytes = packedAppInfo.Icon;
            var icon = _visualUtilities.GetImageFromPngBytesSafe(packedAppInfo.Icon);
            appDetails.Icon = icon;
            // The grayscale image is derived from the freshly decoded icon, so the two always come
            // from the same bytes.
            appDetails.GrayscaleIcon = _visualUtilities.CreateGrayscaleImage(icon);
        }

        return appDetails;
    }
}
