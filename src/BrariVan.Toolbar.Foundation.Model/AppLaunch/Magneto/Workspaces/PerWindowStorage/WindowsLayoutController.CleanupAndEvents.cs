/*
 * Covers queries, cleanup and change handling for the controller's map of storable windows keyed
 * by UiKey. Reads and writes of that map, and of the map of per-window lock objects, happen under
 * _windowAccessMapSync. The layout-changed signal and the repository call are issued after the
 * lock is released. The collection-changed handler subscribes to MappingsChanged on added and
 * replacing windows and unsubscribes removed and replaced ones. Mappings are validated on add, on
 * replace and on every later mapping change, and invalid results go to
 * MissingAreaToAppKeyMappings.
 */
using System.Linq;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Reactive.Threading.Tasks;
using System.Threading;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    internal partial class WindowsLayoutController : IWindowsLayoutController
    {
        private static readonly ILog Log = LogManager.GetLogger<WindowsLayoutController>();

        /// <summary>
        /// Looks only at running states, and returns one entry per tab whose AreaId is in tabIds,
        /// keyed by that AreaId. Requested ids that are not found are simply absent from the
        /// result. The same AreaId in two running windows would make ToDictionary throw.
        /// getInfoFunc runs while the lock is held.
        /// </summary>
        public Dictionary<UiKey, T> GetRunningTabsInfoByIds<T>(HashSet<UiKey> tabIds, Func<WindowDto, TabDto, T> getInfoFunc)
        {
            lock (_windowAccessMapSync)
            {
                return _storableWindows.Values.Where(w => w.Running != null)
                    .SelectMany(
                        w => w.Running.Dto.GetTabs().Select(t => new {WindowDto = w.Running.Dto, TabDto = t}))
                    .Where(t => tabIds.Contains(t.TabDto.AreaId))
                    .ToDictionary(t => t.TabDto.AreaId, t => getInfoFunc(t.WindowDto, t.TabDto));
            }
        }

        /// <summary>
        /// Fires events for closed tabs, given a discarded window
        /// </summary>
        private void FireClosedTabEvents(IWindowLayoutItem discardedWindow)
        {
            // Events are pushed synchronously to subscribers of the subject, in the order the
            // factory yields them.
            foreach (var runningTabClosedEvent in RunningTabClosedEvent.CreateEventsFromClosedWindow(discardedWindow))
            {
                _runningTabClosedSubject.OnNext(runningTabClosedEvent);
            }
        }

        /// <summary>
        /// Builds a new WindowLayoutItem for each input window. Its five mappings come from
        /// GetDictionarySubset, called with the string forms of the area ids of the tabs in the
        /// window's Dto. Dto and UpdatedOn are carried over by reference, and the input array is
        /// not modified.
        /// </summary>
        public WindowLayoutItem[] CleanupMissingAreas(WindowLayoutItem[] windowLayouts)
        {
            return windowLayouts.Select(w =>
            {
                var allTabsInDto = w.Dto.GetTabs().Select(tab => tab.AreaId.ToString()).ToHashSet();

                return new WindowLayoutItem
                {
                    Dto = w.Dto,
                    UpdatedOn = w.UpdatedOn,
                    AreaToAppKeyMapping = w.AreaToAppKeyMapping.GetDictionarySubset(allTabsInDto),
                    AreaToInnerLayoutMapping = w.AreaToInnerLayoutMapping.GetDictionarySubset(allTabsInDto),
                    AreaToContextsMapping = w.AreaToContextsMapping.GetDictionarySubset(allTabsInDto),
                    AreaToTagsMapping = w.AreaToTagsMapping.GetDictionarySubset(allTabsInDto),
                    DefaultLayouts = w.DefaultLayouts.GetDictionarySubset(allTabsInDto)
                };
            }).ToArray();
        }

        /// <summary>
        /// The collection-changed handler ignores Reset notifications, so MappingsChanged handlers
        /// are detached here explicitly before the maps are cleared. Clearing the lock-object map
        /// means later GetWindowAccess calls create fresh lock objects.
        /// </summary>
        public void CloseLayout()
        {
            lock (_windowAccessMapSync)
            {
                foreach (var window in _storableWindows.Values)
                {
                    window.MappingsChanged -= StorableWindowOnMappingsChanged;
                }

                _storableWindows.Clear();
                _windowIdToWindowAccessMap.Clear();
            }

            // Emitted after the lock is released, so subscribers run without it held.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
        }

        public void TouchOpeningWindows(IEnumerable<UiKey> openingWindowIds)
        {
            List<UiKey> ids;

            lock (_windowAccessMapSync)
            {
                // Only ids that are present with a non-null Saved state are touched. ToList
                // materializes the list inside the lock, so the map is not read after the lock is
                // released.
                ids = openingWindowIds.Where(windowId => _storableWindows.ContainsKey(windowId) && _storableWindows[windowId].Saved != null).ToList();
            }

            //need to make this nonblocked, since TouchOpeningWindows might be called by Workspace management, and it has a deinit procedure synchronized with window manager, which in turn might call TouchOpeningWindows in the same time.
            TaskHelper.IgnoreAwait(_storableWindowRepository.SetSavedWindowsOpenedOn(ids), Log, "Failed to touch opening windows");
        }

        /// <summary>
        /// Returns one lock object per window id, created the first time the id is requested and
        /// kept until CloseLayout clears the map. The new object argument is allocated on every
        /// call, but only the first one is stored.
        /// </summary>
        private object GetWindowAccess(UiKey windowId)
        {
            object access;

            lock (_windowAccessMapSync)
            {
                access = _windowIdToWindowAccessMap.GetOrAdd(windowId, new object());
            }

            return access;
        }

        private PerWindowLayoutStreamUnit BuildPerWindowLayout()
        {
            lock (_windowAccessMapSync)
            {
                // Null values are skipped, and each window is copied, so the stream unit does not
                // share window instances with the live map.
                return new PerWindowLayoutStreamUnit(_storableWindows.Values.Where(storableWindow => storableWindow != null)
                    .Select(item => item.MakeCopy()).ToImmutableArray());
            }
        }

        public void Dispose()
        {
            // Swapping in null means only the first caller gets the disposable, so repeated or
            // concurrent Dispose calls dispose it once.
            Interlocked.Exchange(ref _disposable, null)?.Dispose();
        }

        private void SendAppAnalytics(string appKey, string action)
        {
            // Tags the event with the Apps category and the given action, and labels appKey as
            // "Application".
            var analyticEvent = FeatureUsageEvent.Create(
                FeatureCategories.Apps,
                action,
                "Application",
                appKey
                );

            _autopushAnalyticServiceClient.EnqueueEventPublish(analyticEvent);
        }

        private void StorableWindowsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            Log.Debug($"StorableWindowsOnCollectionChanged: {e.Action}, Added {e.NewItems?.Count ?? 0}, Removed {e.OldItems?.Count ?? 0}");

            // Move and Reset do nothing, and any other action throws.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (KeyValuePair<UiKey, StorableWindow> newItem in e.NewItems)
                        {
                            ValidateMappings(newItem.Value);
                            newItem.Value.MappingsChanged +=
                                StorableWindowOnMappingsChanged;
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (KeyValuePair<UiKey, StorableWindow> newItem in e.OldItems)
                        {
                            newItem.Value.MappingsChanged -=
                                StorableWindowOnMappingsChanged;
                        }
                    }

                    break;
                // New items are subscribed before old ones are unsubscribed. If the same instance
                // appears in both lists and was already subscribed once, it ends with exactly one
                // subscription.
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null)
                    {
                        foreach (KeyValuePair<UiKey, StorableWindow> newItem in e.NewItems)
                        {
                            ValidateMappings(newItem.Value);
                            newItem.Value.MappingsChanged +=
                                StorableWindowOnMappingsChanged;
                        }
                    }

                    if (e.OldItems != null)
                    {
                        foreach (KeyValuePair<UiKey, StorableWindow> newItem in e.OldItems)
                        {
                            newItem.Value.MappingsChanged -=
                                StorableWindowOnMappingsChanged;
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void StorableWindowOnMappingsChanged(StorableWindow sender)
        {
            ValidateMappings(sender);
        }

        /// <summary>
        /// The window id in the log is taken from Running, falling back to Saved, and only for
        /// diagnostics. A valid result returns early. Any other result is handed to
        /// MissingAreaToAppKeyMappings.
        /// </summary>
        private void ValidateMappings(StorableWindow storableWindow)
        {
            Log.Debug($"ValidateMappings, Window Id " +
                                $"{storableWindow?.Running?.Dto?.WindowId ?? storableWindow?.Saved?.Dto?.WindowId}");

            var result = _mappingsValidator.Validate(storableWindow);

            if (result.IsValid)
            {
                return;
            }

            MissingAreaToAppKeyMappings(result);
        }
    }
}
