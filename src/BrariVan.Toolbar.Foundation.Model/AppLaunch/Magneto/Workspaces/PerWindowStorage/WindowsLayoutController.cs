/*
 * Tracks each desktop window by its UiKey as a StorableWindow that pairs a running layout item
 * with an optional saved one, and persists changes through the storable-window repository and the
 * running-layout dispatcher. Register, update and discard methods change the in-memory map under a
 * lock, then push a unit into a replay subject. That signal is throttled by 500 ms and turned into
 * a rebuilt per-window layout for subscribers. Save operations also publish window events, and
 * closing a window either removes it entirely or marks its saved side unloaded and rewrites it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.ApplicationMigration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.Workspaces;
using Common.Logging;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    [ManualRegistration]
    internal partial class WindowsLayoutController
        : IWindowsLayoutController,
          IPerWindowLayoutStreamProvider,
          IWindowEventsStreamProvider,
          IRunningTabClosedStreamProvider,
          IMissingAreaToAppKeyMappingDetector,
          IDisposable
    {
        private readonly IStorableWindowRepository _storableWindowRepository;
        private readonly IInnerLayoutExtractor _innerLayoutExtractor;
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly ILayoutComparerFactory _layoutComparerFactory;
        private readonly ILayoutRepository _layoutRepository;
        private readonly IWindowApplicationsMigrator _windowApplicationsMigrator;
        private readonly IRunningLayoutDispatcher _runningLayoutDispatcher;
        private readonly ILayoutDeduplicator _layoutDeduplicator;
        private readonly ILayoutChangeDetector _layoutChangeDetector;
        private readonly IFavoriteWindowsController _favoriteWindowsController;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IMappingsValidator _mappingsValidator;

        /// <summary>
        /// In-memory state for every known window. The shown methods change it while holding
        /// _windowAccessMapSync, and its CollectionChanged event is handled by
        /// StorableWindowsOnCollectionChanged, which is wired in the constructor.
        /// </summary>
        private readonly ObservableDictionary<UiKey, StorableWindow> _storableWindows =
            new ObservableDictionary<UiKey, StorableWindow>();

        /// <summary>
        /// Per-window lock objects handed out by GetWindowAccess. An entry is removed here when its
        /// window leaves _storableWindows, so the two maps shrink together.
        /// </summary>
        private readonly Dictionary<UiKey, object> _windowIdToWindowAccessMap =
            new Dictionary<UiKey, object>();

        private readonly object _windowAccessMapSync = new object();

        /// <summary>
        /// Replays only the latest unit, so a subscriber that arrives after a change still receives
        /// one pending signal and triggers a layout rebuild.
        /// </summary>
        private readonly ReplaySubject<Unit> _desktopLayoutChangedSignal =
            new ReplaySubject<Unit>(1);

        /// <summary>
        /// Plain subject with no replay: subscribers only see Saved events raised after they
        /// subscribe.
        /// </summary>
        private readonly Subject<WindowEventStreamUnit> _windowEventFiredSignal =
            new Subject<WindowEventStreamUnit>();
        private readonly Subject<RunningTabClosedEvent> _runningTabClosedSubject =
            new Subject<RunningTabClosedEvent>();

        /// <summary>
        /// Holds the desktop-layout and window-event subjects added in the constructor, so they can
        /// be released together.
        /// </summary>
        private CompositeDisposable _disposable =
            new CompositeDisposable();

        /// <summary>
        /// Starts with an empty handler, so the event can be raised without a null check even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<StorableWindowMappingsValidationResult> MissingAreaToAppKeyMappings =
            s => { };

        public WindowsLayoutController(
            IStorableWindowRepository storableWindowRepository,
            IInnerLayoutExtractor innerLayoutExtractor,
            ICommandLineArguments commandLineArguments,
            ILayoutComparerFactory layoutComparerFactory,
            ILayoutRepository layoutRepository,
            IWindowApplicationsMigrator windowApplicationsMigrator,
            IRunningLayoutDispatcher runningLayoutDispatcher,
            ILayoutDeduplicator layoutDeduplicator,
            ILayoutChangeDetector layoutChangeDetector,
            IFavoriteWindowsController favoriteWindowsController,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IMappingsValidator mappingsValidator)
        {
            if (storableWindowRepository == null) throw new ArgumentNullException(nameof(storableWindowRepository));
            if (innerLayoutExtractor == null) throw new ArgumentNullException(nameof(innerLayoutExtractor));
            if (commandLineArguments == null) throw new ArgumentNullException(nameof(commandLineArguments));
            if (layoutComparerFactory == null) throw new ArgumentNullException(nameof(layoutComparerFactory));
            if (layoutRepository == null) throw new ArgumentNullException(nameof(layoutRepository));
            if (windowApplicationsMigrator == null) throw new ArgumentNullException(nameof(windowApplicationsMigrator));
            if (runningLayoutDispatcher == null) throw new ArgumentNullException(nameof(runningLayoutDispatcher));
            if (layoutDeduplicator == null) throw new ArgumentNullException(nameof(layoutDeduplicator));
            if (layoutChangeDetector == null) throw new ArgumentNullException(nameof(layoutChangeDetector));
            if (favoriteWindowsController == null) throw new ArgumentNullException(nameof(favoriteWindowsController));

            _storableWindowRepository = storableWindowRepository;
            _innerLayoutExtractor = innerLayoutExtractor;
            _commandLineArguments = commandLineArguments;
            _layoutComparerFactory = layoutComparerFactory;
            _layoutRepository = layoutRepository;
            _windowApplicationsMigrator = windowApplicationsMigrator;
            _runningLayoutDispatcher = runningLayoutDispatcher;
            _layoutDeduplicator = layoutDeduplicator;
            _layoutChangeDetector = layoutChangeDetector;
            _favoriteWindowsController = favoriteWindowsController;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _mappingsValidator = mappingsValidator;
            // Throttling signal
            var sig = _desktopLayoutChangedSignal
                .Throttle(TimeSpan.FromMilliseconds(500));

            // Each subscriber gets its own throttle and Select chain, so BuildPerWindowLayout runs
            // once per subscriber per quiet period. For example, signals at 0, 200 and 400 ms
            // produce a single rebuild at about 900 ms.
            PerWindowLayoutStream = sig
                .Select(unit =>
                {
                    return BuildPerWindowLayout();
                });

            // Moves delivery of closed-tab events onto the thread pool, so handlers do not run on
            // the thread that raised the subject.
            RunningTabClosed = _runningTabClosedSubject
                .ObserveOn(ThreadPoolScheduler.Instance);

            _disposable.Add(_desktopLayoutChangedSignal);
            _disposable.Add(_windowEventFiredSignal);

            // Subscribed last, after every field and stream above is assigned.
            _storableWindows.CollectionChanged += StorableWindowsOnCollectionChanged;
        }

        public IObservable<PerWindowLayoutStreamUnit> PerWindowLayoutStream { get; }

        public IObservable<WindowEventStreamUnit> WindowEventStream
        {
            get { return _windowEventFiredSignal; }
        }

        public IObservable<RunningTabClosedEvent> RunningTabClosed { get; }

        /// <summary>
        /// Registers a window that has only a running item. It takes no lock of its own.
        /// </summary>
        private void RegisterNewWindowNoLock(WindowLayoutItem windowLayoutItem)
        {
            RegisterWindowNoLock(
                windowId: windowLayoutItem.Dto.WindowId,
                running: windowLayoutItem,
                saved: null);
        }

        public bool RegisterWindow(WindowLayoutItem running, WindowLayoutItem saved)
        {
            // The running item's id wins when both items are given. A saved item with a different
            // id is then rejected by RegisterWindowNoLock's id check.
            var windowKey =
                running?.Dto.WindowId ??
                saved?.Dto.WindowId;

            if (windowKey == null)
            {
                throw new InvalidOperationException(
                    "At least one parameter must be not null on RegisterWindow");
            }

            // Holds the global map lock for the whole registration, so the entry write and the
            // signal happen as one step relative to other map updates.
            lock (_windowAccessMapSync)
            {
                return RegisterWindowNoLock(
                    windowId: windowKey.Value,
                    running: running,
                    saved: saved);
            }
        }

        private bool RegisterWindowNoLock(
            UiKey windowId,
            WindowLayoutItem running,
            WindowLayoutItem saved)
        {
            if (running == null && saved == null)
            {
                throw new InvalidOperationException(
                    "At least one WindowLayoutItem must be not null on RegisterWindow");
            }

            // Each supplied item must carry the same id as the key, and it gets UpdatedOn stamped
            // with the current UTC time before it is stored.
            if (running != null)
            {
                if (running.Dto.WindowId != windowId)
                {
                    throw new InvalidOperationException(
                        $"Trying to register running window with incorrect id. " +
                        $"Expected '{windowId}' but was '{running.Dto.WindowId}'");
                }

                running.UpdatedOn = DateTime.UtcNow;
            }

            if (saved != null)
            {
                if (saved.Dto.WindowId != windowId)
                {
                    throw new InvalidOperationException(
                        $"Trying to register saved window with incorrect id. " +
                        $"Expected '{windowId}' but was '{saved.Dto.WindowId}'");
                }

                saved.UpdatedOn = DateTime.UtcNow;
            }

            // Builds a new StorableWindow, so any earlier running or saved pairing for this id is
            // replaced rather than merged.
            var storableWindow = new StorableWindow(windowId, running, saved);
            try
            {
                // Any exception thrown while storing the entry or raising the signal is logged as
                // a warning and turned into a false return instead of propagating.
                _storableWindows[windowId] = storableWindow;
                _desktopLayoutChangedSignal.OnNext(Unit.Default);
                return true;
            }
            catch (Exception ex)
            {
                Log.Warn($"Window with id: {windowId} is already registered.", ex);
                return false;
            }
        }

        /// <summary>
        /// Updates one window's saved layout under that window's own lock, then raises the signal
        /// and the Saved event outside the lock and awaits persistence. The await cannot sit inside
        /// a lock block.
        /// </summary>
        public async Task UpdateAndSaveWindow(WindowLayoutData windowLayoutItem)
        {
            var windowId = windowLayoutItem.WindowDto.WindowId;

            StorableWindow storableWindow;

            lock (GetWindowAccess(windowId))
            {
                storableWindow = UpdateSavedWindowNoLock(windowLayoutItem);

                // When UpdateSavedWindowNoLock yields null, the method returns early: no signal,
                // no event and no repository save.
                if (storableWindow == null)
                {
                    return;
                }
            }

            _desktopLayoutChangedSignal.OnNext(Unit.Default);
            _windowEventFiredSignal.OnNext(new WindowEventStreamUnit(windowId.ToString(), WindowEventType.Saved));

            await _storableWindowRepository.Save(storableWindow);
        }

        /// <summary>
        /// Applies a batch of saved updates under the global lock. Results that are null or have no
        /// saved item are dropped before signalling and bulk-saving.
        /// </summary>
        public async Task BulkUpdateAndSaveWindows(WindowLayoutData[] windowLayoutItems)
        {
            StorableWindow[] updatedSaved;
            lock (_windowAccessMapSync)
            {
                updatedSaved = windowLayoutItems
                    .Select(UpdateSavedWindowNoLock)
                    .Where(sw => sw?.Saved != null)
                    .ToArray();
            }
            // Raised even when nothing qualified, in which case the Saved event carries an empty
            // id array and BulkSave receives an empty batch.
            _desktopLayoutChangedSignal.OnNext(Unit.Default);
            var windowIds = updatedSaved
                .Select(w => w.Saved.Dto.WindowId.ToString())
                .ToArray();
            _windowEventFiredSignal.OnNext(new WindowEventStreamUnit(windowIds, WindowEventType.Saved));

            await _storableWindowRepository.BulkSave(updatedSaved);
        }

        /// <summary>
        /// Persists the current saved state of the requested windows without changing it. Ids not
        /// present in the map, and windows with no saved item, are ignored.
        /// </summary>
        public async Task BulkSaveWindows(HashSet<UiKey> windowIds)
        {
            StorableWindow[] updatedSaved;
            lock (_windowAccessMapSync)
            {
                updatedSaved = _storableWindows
                    .Where(w => windowIds.Contains(w.Key))
                    .Select(w => w.Value)
                    .Where(sw => sw?.Saved != null)
                    .ToArray();
            }
            // No desktop-layout signal is raised here, because the in-memory layout did not
            // change.
            var _windowIds = updatedSaved
                .Select(w => w.Saved.Dto.WindowId.ToString())
                .ToArray();
            _windowEventFiredSignal.OnNext(new WindowEventStreamUnit(_windowIds, WindowEventType.Saved));

            await _storableWindowRepository.BulkSave(updatedSaved);
        }

        /// <summary>
        /// Replaces the running items of registered windows and hands the updated entries, with the
        /// force flag, to the running-layout dispatcher. Unregistered ids are skipped by
        /// UpdateRunningWindowNoLock.
        /// </summary>
        public async Task BulkUpdateRunningWindows(WindowLayoutItem[] windowLayoutItems, bool force)
        {
            StorableWindow[] updatedRunning;
            lock (_windowAccessMapSync)
            {
                updatedRunning = windowLayoutItems
                    .Select(UpdateRunningWindowNoLock)
                    .Where(sw => sw != null)
                    .ToArray();
            }
            _desktopLayoutChangedSignal.OnNext(Unit.Default);

            await _runningLayoutDispatcher.SaveRunningLayout(updatedRunning, force);
        }

        /// <summary>
        /// Swaps in the new running item and leaves Saved untouched. Unlike registration, it does
        /// not stamp UpdatedOn.
        /// </summary>
        private StorableWindow UpdateRunningWindowNoLock(WindowLayoutItem wli)
        {
            var sw = _storableWindows.GetValueOrPredefined(wli.Dto.WindowId, null);
            if (sw == null)
            {
                Log.Warn($"Cannot update running window: [id: {wli.Dto.WindowId}, title: {wli.Dto.Title}], because it is not registered");
                return null;
            }

            sw.Running = wli;
            return sw;
        }

        /// <summary>
        /// Closed-tab events are fired only when a running item was actually discarded. An unknown
        /// window, or one with no running item, returns null and fires nothing.
        /// </summary>
        public async Task CloseAndDiscardWindow(UiKey windowId)
        {
            var discardedWindow = await CloseAndDiscardWindowInternal(windowId);
            if (discardedWindow != null)
            {
                FireClosedTabEvents(discardedWindow);
            }
        }

        /// <summary>
        /// Clears the window's running side under the global lock, then persists the outcome
        /// outside it, and returns the running item that was removed.
        /// </summary>
        private async Task<WindowLayoutItem> CloseAndDiscardWindowInternal(UiKey windowId)
        {
            WindowLayoutItem discardedRunningWindow;
            StorableWindow windowToDiscard;

            lock (_windowAccessMapSync)
            {
                if (!_storableWindows.TryGetValue(windowId, out windowToDiscard))
                {
                    Log.Warn($"Cannot discard unknown window: [id: {windowId}]");
                    return null;
                }

                // The running item is captured before it is cleared, so it can be compared with
                // the saved item and returned to the caller.
                discardedRunningWindow = windowToDiscard.Running;
                windowToDiscard.Running = null;

                // A window with no saved counterpart is now empty, so its lock object and map
                // entry are removed. Otherwise the entry stays and its saved DTO is flagged
                // unloaded with the current Unix timestamp.
                if (windowToDiscard.Saved == null)
                {
                    _windowIdToWindowAccessMap.Remove(windowId);
                    _storableWindows.Remove(windowId);

                    Log.Info($"Window: [id: {windowId}] is empty and removed from storable windows collection");
                }
                else
                {
                    windowToDiscard.Saved.Dto.IsUnloaded = true;
                    windowToDiscard.Saved.Dto.UnloadedOnEpochTimestamp = DateTimeUnixTime.GetCurrentUnixTime();
                }
            }

            _desktopLayoutChangedSignal.OnNext(Unit.Default);

            // Read after the lock is released. An empty window is deleted from storage, while one
            // with a saved side has its stored running state dropped and its saved state
            // rewritten.
            if (windowToDiscard.Saved == null)
            {
                await _storableWindowRepository.Delete(windowId);
            }
            else
            {
                await UpdateSavedOfDiscardedRunningWindow(windowId, discardedRunningWindow, windowToDiscard);
            }

            return discardedRunningWindow;
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so closing still completes and the discarded
        /// running item is still returned.
        /// </summary>
        private async Task UpdateSavedOfDiscardedRunningWindow(
            UiKey windowId,
            WindowLayoutItem discardedRunningWindow,
            StorableWindow windowToDiscard)
        {
            try
            {
                bool savedLayoutUpdated = false;
                // Runs only when a running item existed and IsWindowBaseEqual returns true. Each
                // true out flag then copies the matching mapping from the running item onto the
                // saved item.
                if (
                    discardedRunningWindow != null &&
                    IsWindowBaseEqual(
                        discardedRunningWindow,
                        windowToDiscard.Saved,
                        out var isContextMappingsEqual,
                        out var isTagMappingEqual))
                {

                    if (isContextMappingsEqual)
                    {
                        Log.Info($"Discarded running window [id: {windowId}] is equal to saved, but have different context ids. Updating context ids for saved window");

                        windowToDiscard.Saved.AreaToContextsMapping = discardedRunningWindow.AreaToContextsMapping;
                        savedLayoutUpdated = true;
                    }

                    if (isTagMappingEqual)
                    {
                        Log.Info($"Discarded running window [id: {windowId}] is equal to saved, but have different tags. Updating tags for saved window");

                        windowToDiscard.Saved.AreaToTagsMapping = discardedRunningWindow.AreaToTagsMapping;
                        savedLayoutUpdated = true;
                    }
                }

                // An extra signal goes out so the throttled rebuild picks up the mappings copied
                // onto the saved item.
                if (savedLayoutUpdated)
                {
                    _desktopLayoutChangedSignal.OnNext(Unit.Default);
                }

                Log.Info($"Discarding window that has saved counter part, updating saved state to unloaded, id: {windowId}");
                // The stored running state is always deleted. The saved state is always rewritten,
                // so the unloaded flag and any updated mappings are persisted.
                await _storableWindowRepository.DeleteRunning(windowId);

                // Runs only after DeleteRunning completes; if DeleteRunning throws, this write is
                // skipped and the catch below logs it.
                await _storableWindowRepository.UpdateSaved(windowToDiscard.Saved);

                Log.Info($"Discarded window that has saved counter part: [id: {windowToDiscard.Saved.Dto.WindowId}; title: {windowToDiscard.Saved.Dto.Title}] updated");
            }
            catch (Exception ex)
            {
                Log.Warn($"Exception on updating saved window during discard, id: {windowId}", ex);
            }
        }
    }
}
