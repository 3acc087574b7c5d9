/*
 * Keeps tags for app instances in two places: an in-memory map for apps that are running or
 * starting, and the tag mappings of saved windows in the layout for apps that are closed. Reads
 * and edits try the running app first, then a saved window whose tabs hold the instance's area id,
 * and throw when neither matches. Edits to running apps publish a TagChangedEvent, and Initialize
 * forwards those events and launch notifications to the layout controller so running areas show
 * current tags. Initialize must run before any edit, because the Rx subjects do not replay events
 * to later subscribers. Restored apps get their tags seeded before launch, then kept or dropped
 * depending on how the launch ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging
{
    [ManualRegistration]
    internal class AppTaggingService : IAppTaggingService, IToolbarApplicationService
    {
        /// <summary>
        /// Tags of in-memory apps keyed by toolbar app instance id; values are immutable sets, so
        /// each change stores a new set and readers enumerating the dictionary never see a
        /// half-edited set.
        /// </summary>
        private readonly ConcurrentDictionary < string, ImmutableHashSet < string>> _appTags
            = new ConcurrentDictionary < string, ImmutableHashSet < string>>();

        /// <summary>
        /// Carries tag edits of running apps; exposed read-only as TagChangedEvents and also
        /// consumed by Initialize to update the layout.
        /// </summary>
        private readonly Subject < TagChangedEvent> _appTagsChanged = new Subject < TagChangedEvent>();
        /// <summary>
        /// Carries launch and close notifications of tagged apps; only launches are forwarded to
        /// the layout by Initialize.
        /// </summary>
        private readonly Subject < AppStatusChanged> _appStatusChanged = new Subject < AppStatusChanged>();
        private readonly IAppStateRepository _appStateRepository;
        private readonly IAppLaunchEventProvider _appLaunchEventProvider;
        private readonly IWindowsLayoutController _windowsLayoutController;
        private readonly IRunningTabClosedStreamProvider _runningTabClosedStreamProvider;

        public AppTaggingService(IAppStateRepository appStateRepository,
                                 IAppLaunchEventProvider appLaunchEventProvider,
                                 IWindowsLayoutController windowsLayoutController,
                                 IRunningTabClosedStreamProvider runningTabClosedStreamProvider)
        {
            _appStateRepository = appStateRepository;
            _appLaunchEventProvider = appLaunchEventProvider;
            _windowsLayoutController = windowsLayoutController;
            _runningTabClosedStreamProvider = runningTabClosedStreamProvider;
            // The subjects are exposed as IObservable, so outside code can subscribe but cannot
            // push events.
            TagChangedEvents = _appTagsChanged;
            AppStatusChanged = _appStatusChanged;
        }

        public Task Initialize()
        {
            // A closed tab's area id string is used as the instance id, so the app's in-memory
            // tags are dropped and a closed status is published if it had any.
            _runningTabClosedStreamProvider.RunningTabClosed.Subscribe((tabClosedEvent) =>
            {
                TryRemoveApp(tabClosedEvent.AreaId.ToString(), tabClosedEvent.AppKey);
            });

            // Each tag edit of a running app is copied into its running area in the layout, keyed
            // by the UiKey built from the instance id.
            _appTagsChanged.Subscribe(tagChanged =>
            {
                _windowsLayoutController.PopulateRunningAreaWithTags(
                                                                     UiKey.Create(tagChanged.ToolbarAppInstanceId),
                                                                     tagChanged.Tags);
            });

            // Close notifications (IsLaunched false) reach outside subscribers only; this
            // subscription does not tell the layout to clear tags.
            _appStatusChanged.Where(statusChanged => statusChanged.IsLaunched).Subscribe(
                appLaunched =>
                {
                    _windowsLayoutController.PopulateRunningAreaWithTags(
                                                                         UiKey.Create(appLaunched.ToolbarAppInstanceId),
                                                                         appLaunched.Tags);
                });
            return TaskHelper.CompletedTask;
        }

        public AppTagsInfo GetAppTags(string toolbarAppInstanceId)
        {
            // Running or starting apps are answered from memory; a running app that was never
            // tagged yields an empty set rather than a miss.
            if (IsRunningApp(toolbarAppInstanceId, out var appKeyFromRunningApp))
            {
                if (!_appTags.TryGetValue(toolbarAppInstanceId, out var appTags))
                {
                    appTags = ImmutableHashSet<string>.Empty;
                }

                return new AppTagsInfo(appKeyFromRunningApp, toolbarAppInstanceId, appTags);
            }

            // Otherwise look for a saved window that has a tab with this area id; if several
            // match, the first one is used.
            var areaId = UiKey.Create(toolbarAppInstanceId);
            var windowLayoutItem =
                _windowsLayoutController.GetSavedWindows(item => item
                                                                 .Dto
                                                                 .GetTabs()
                                                                 .Any(dto => areaId.Equals(dto.AreaId)))
                                        .FirstOrDefault();
            if (windowLayoutItem != null)
            {
                var appKey = windowLayoutItem.AreaToAppKeyMapping[toolbarAppInstanceId];
                // An area with no entry in the window's tag mapping is reported with an empty set.
                if (!windowLayoutItem.AreaToTagsMapping.TryGetValue(toolbarAppInstanceId, out var tags))
                {
                    tags = ImmutableHashSet<string>.Empty;
                }

                return new AppTagsInfo(appKey, toolbarAppInstanceId, tags);
            }

            // An app that is neither running nor in a saved window makes callers get an exception,
            // not a null result.
            throw CreateApplicationIsNotFoundException(toolbarAppInstanceId);
        }

        public IObservable<TagChangedEvent> TagChangedEvents { get; }

        public IObservable<AppStatusChanged> AppStatusChanged { get; }

        public ChangeAppTagsOperationResult TryAddTag(string tag, string toolbarAppInstanceId)
        {
            // Null and blank tags are rejected with different exception types; TryRemoveTag does
            // no such check.
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag), "Tag can't be null'");
            }

            if (string.IsNullOrWhiteSpace(tag))
            {
                throw new ArgumentException("Tag can't be empty or whitespace", nameof(tag));
            }

            // Builder.Add returns false for a tag already present, so adding "x" to {"x"} gives
            // AreAppTagsChanged false and raises no event.
            return TryPerformChangeActionAndFireChangedEvent(
                                                             toolbarAppInstanceId,
                                                             tags => tags.Add(tag),
                                                             (appKey, appTags) =>
                                                                 TagChangedEvent.CreateAddedTagEvent(
                                                                                                     toolbarAppInstanceId,
                                                                                                     appKey,
                                                                                                     appTags,
                                                                                                     tag));
        }

        public ChangeAppTagsOperationResult TryRemoveTag(string tag, string toolbarAppInstanceId)
        {
            // Builder.Remove returns false for an absent tag, which marks the result unchanged and
            // suppresses the event.
            return TryPerformChangeActionAndFireChangedEvent(
                                                             toolbarAppInstanceId,
                                                             tags => tags.Remove(tag),
                                                             (appKey, appTags) =>
                                                                 TagChangedEvent.CreateRemovedTagEvent(
                                                                                                       toolbarAppInstanceId,
                                                                                                       appKey,
                                                                                                       appTags,
                                                                                                       tag));
        }

        /// <summary>
        /// Builds the event from the resulting tags; the lambdas in TryAddTag and TryRemoveTag take
        /// the first argument as the app key.
        /// </summary>
        private delegate TagChangedEvent TagChangedEventFactory(
            string appInstanceId,
            IImmutableSet<string> appTags);

        private ChangeAppTagsOperationResult TryPerformChangeActionAndFireChangedEvent(
            string toolbarAppInstanceId,
            Func<ImmutableHashSet<string>.Builder, bool> changeAction,
            TagChangedEventFactory createTagChangedEvent)
        {
            // The running app takes priority: if the instance is running or starting, its
            // in-memory tags are edited even when a saved window also holds its area.
            var operationResultForRunningApp = TryChangeTagsOfRunningApp(toolbarAppInstanceId, changeAction);
            if (operationResultForRunningApp.ApplicationIsFound)
            {
                // An event is raised only when a running app's set really changed.
                if (operationResultForRunningApp.AreAppTagsChanged)
                {
                    _appTagsChanged.OnNext(createTagChangedEvent(
                                                                 operationResultForRunningApp.AppTagsInfo.AppKey,
                                                                 operationResultForRunningApp.AppTagsInfo.Tags));
                }

                return operationResultForRunningApp;
            }

            // Edits to a closed app's saved window raise no TagChangedEvent, so Initialize makes
            // no running-area update for them.
            var operationResultForClosedApp = TryChangeTagsOfClosedApp(toolbarAppInstanceId, changeAction);
            if (operationResultForClosedApp.ApplicationIsFound)
            {
                return operationResultForClosedApp;
            }

            throw CreateApplicationIsNotFoundException(toolbarAppInstanceId);
        }

        private ChangeAppTagsOperationResult TryChangeTagsOfClosedApp(
            string stringAreaId,
            Func<ImmutableHashSet<string>.Builder, bool> changeAction)
        {
            // Stays null unless the update callback runs for a matching window; a null result
            // becomes ApplicationIsNotFound at the end.
            ChangeAppTagsOperationResult result = null;
            var areaId = UiKey.Create(stringAreaId);
            _windowsLayoutController.TryUpdateSavedWindow(
                                                          windowLayoutItem => windowLayoutItem.Dto.GetTabs().Any(
                                                                                                                 tab =>
                                                                                                                     areaId
                                                                                                                         .Equals(
                                                                                                                                 tab.AreaId)),
                                                          windowLayoutItem =>
                                                          {
                                                              if (!windowLayoutItem.AreaToTagsMapping
                                                                                   .TryGetValue(
                                                                                                stringAreaId,
                                                                                                out var previousTags))
                                                              {
                                                                  previousTags = ImmutableHashSet<string>.Empty;
                                                              }

                                                              // The stored set is copied into a builder, so
                                                              // changeAction edits a separate copy and the saved
                                                              // mapping is touched only when the action reports a
                                                              // change.
                                                              var tagsBuilder = previousTags
                                                                                .ToImmutableHashSet()
                                                                                .ToBuilder();
                                                              var isTagsChanged = changeAction(tagsBuilder);
                                                              var newTags = tagsBuilder.ToImmutable();
                                                              if (isTagsChanged)
                                                              {
                                                                  // On no change nothing is written, so removing an
                                                                  // absent tag from an area with no entry does not
                                                                  // create an empty entry.
                                                                  windowLayoutItem.AreaToTagsMapping[stringAreaId]
                                                                      = newTags;
                                                              }

                                                              var appKey =
                                                                  windowLayoutItem.AreaToAppKeyMapping[stringAreaId];
                                                              result = new ChangeAppTagsOperationResult(
                                                                                                        isTagsChanged,
                                                                                                        appKey,
                                                                                                        stringAreaId,
                                                                                                        newTags);
                                                              // Returns whether the window item was modified,
                                                              // handed back to TryUpdateSavedWindow.
                                                              return isTagsChanged;
                                                          });
            return result ?? ChangeAppTagsOperationResult.ApplicationIsNotFound;
        }

        private static Exception CreateApplicationIsNotFoundException(string toolbarAppInstanceId) =>
            new Exception(
                          $"Application with {toolbarAppInstanceId} app instance id is not running and doesn't exist in layout");

        public IImmutableList<Tuple<string, IImmutableSet<string>>> GetAppsWithTag(string tag)
        {
            // Searches only the in-memory map, so apps known only from saved windows are left out;
            // the result is a snapshot taken while enumerating the concurrent dictionary.
            return _appTags.Where(pair => pair.Value.Contains(tag))
                           .Select(kvp => Tuple.Create(kvp.Key, (IImmutableSet<string>)kvp.Value))
                           .ToImmutableArray();
        }

        public IImmutableList<Tuple<string, IImmutableSet<string>>> GetAllAppsWithTags()
        {
            // Returns each in-memory entry, including instances seeded by
            // PrepareTagsForRestoringApp whose launch has not ended yet.
            return _appTags.Select(kvp => Tuple.Create(kvp.Key, (IImmutableSet<string>)kvp.Value))
                           .ToImmutableArray();
        }

        public void PrepareTagsForRestoringApp(
            string toolbarAppInstanceId,
            string appKey,
            IImmutableSet<string> tags)
        {
            // Copies the given set into an ImmutableHashSet so the stored value has the same type
            // as the other entries.
            var tagsHashSet = ImmutableHashSet.CreateRange(tags);
            // An empty set, or an instance that already has an entry, seeds nothing and adds no
            // watcher; a second call with the same id keeps the first tags.
            if (tagsHashSet.Count == 0 || !_appTags.TryAdd(toolbarAppInstanceId, tagsHashSet))
            {
                return;
            }

            // Waits for the first launched, cancelled or failed message for this instance; Cast
            // gives the launched stream the shared message type for Merge, and FirstAsync ends the
            // subscription after one message.
            _appLaunchEventProvider.LaunchedEvents
                                   .Cast<IAppStatusChangedEventMessage>()
                                   .Merge(_appLaunchEventProvider.LaunchCancelledEvents)
                                   .Merge(_appLaunchEventProvider.LaunchFailedEvents)
                                   .Where(
                                          message => message.LaunchMessage.AppInstanceId
                                                            .Equals(toolbarAppInstanceId))
                                   .FirstAsync()
                                   .Subscribe(
                                              message =>
                                              {
                                                  // A successful launch announces the app's current
                                                  // tags, and Initialize then writes them to the layout.
                                                  if (message is LaunchedEventMessage)
                                                  {
                                                      // Prefers the stored tags, because edits made while
                                                      // the app was starting replace the seeded set; for
                                                      // example, seeded {"a"} plus "b" added during
                                                      // startup publishes {"a","b"}.
                                                      var currentTags = _appTags.TryGetValue(
                                                                                             toolbarAppInstanceId,
                                                                                             out var latestTags)
                                                                            ? latestTags
                                                                            : tagsHashSet;
                                                      _appStatusChanged.OnNext(
                                                                               new AppStatusChanged(
                                                                                                    toolbarAppInstanceId,
                                                                                                    appKey,
                                                                                                    currentTags,
                                                                                                    true));
                                                  }
                                                  else
                                                  {
                                                      // A cancelled or failed launch drops the seeded tags
                                                      // without publishing a status change.
                                                      _appTags.TryRemove(
                                                                         toolbarAppInstanceId,
                                                                         out _);
                                                  }
                                              });
        }

        private bool TryRemoveApp(string appInstanceId, string appKey)
        {
            // A closed status is published only for a non-empty set; an entry with no tags is
            // removed quietly and false is returned.
            if (_appTags.TryRemove(appInstanceId, out var tags) && tags.Count > 0)
            {
                _appStatusChanged.OnNext(new AppStatusChanged(appInstanceId, appKey, tags, false));
                return true;
            }

            return false;
        }

        private ChangeAppTagsOperationResult TryChangeTagsOfRunningApp(
            string toolbarAppInstanceId,
            Func<ImmutableHashSet<string>.Builder, bool> changeAction)
        {
            if (IsRunningApp(toolbarAppInstanceId, out var appKey))
            {
                // The change flag and resulting set from TryUpdateImmutableSet become the result's
                // AreAppTagsChanged and tags.
                var isTagsChanged =
                    _appTags.TryUpdateImmutableSet(toolbarAppInstanceId, changeAction, out var tags);
                return new ChangeAppTagsOperationResult(isTagsChanged, appKey, toolbarAppInstanceId, tags);
            }

            return ChangeAppTagsOperationResult.ApplicationIsNotFound;
        }

        private bool IsRunningApp(string toolbarAppInstanceId, out string appKey)
        {
            // An app counts as running while Running or Starting, so tags can be edited during
            // startup; appKey is taken from any found record even when the state makes this return
            // false.
            if (_appStateRepository.TryGetApplicationRecord(toolbarAppInstanceId, out var record))
            {
                appKey = record.LaunchMessage.AppKey;
                var state = record.State;
                return state == ApplicationState.Running || state == ApplicationState.Starting;
            }

            appKey = null;
            return false;
        }
    }
}
