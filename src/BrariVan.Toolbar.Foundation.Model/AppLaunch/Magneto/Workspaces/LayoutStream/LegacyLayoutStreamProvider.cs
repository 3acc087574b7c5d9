/*
 * Turns the per-window layout stream into a stream of single-workspace desktop layouts and replays
 * the latest one to subscribers. Initialize fetches the default workspace id, builds an empty
 * layout, and subscribes the per-window stream to a one-item replay subject. BuildDesktopLayout
 * runs on the thread pool and handles each per-window unit. It prefers each window's running item
 * over its saved one and merges the per-area app-key and tag mappings across windows. The first
 * window that maps an area keeps it. A build failure yields the empty layout unless
 * FailDockingAsserts is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.Workspaces;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream
{
    [ManualRegistration]
    class LegacyLayoutStreamProvider : ILegacyLayoutStreamProvider, IToolbarApplicationService
    {
        /// <summary>
        /// Nothing is emitted here until Initialize subscribes the pipeline. Because the subject
        /// replays one value, a late subscriber gets the most recent layout at once.
        /// </summary>
        public IObservable<DesktopLayoutStreamUnit> DesktopLayoutStream => _desktopLayoutStreamSubject;

        public LegacyLayoutStreamProvider(
          IPerWindowLayoutStreamProvider perWindowLayoutStreamProvider,
          Applications.Contracts.AppLaunch.Magneto.IDefaultMagnetoWorkspaceIdProvider defaultMagnetoWorkspaceIdProvider,
          ISchedulerProvider schedulerProvider,
          ICommandLineArguments commandLineArguments)
        {
            _perWindowLayoutStreamProvider = perWindowLayoutStreamProvider;
            _defaultMagnetoWorkspaceIdProvider = defaultMagnetoWorkspaceIdProvider;
            _schedulerProvider = schedulerProvider;
            _commandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// Must run before the stream is used. The workspace id is awaited first because the empty
        /// unit and every built unit read _workspaceId.
        /// </summary>
        public async Task Initialize()
        {
            _workspaceId = await _defaultMagnetoWorkspaceIdProvider.GetDefaultWorkspaceId().ConfigureAwait(false);

            // The empty unit is both the stream's first value and the fallback that
            // BuildDesktopLayout returns on failure.
            _emptyLayoutUnit = CreateEmptyLayoutUnit();

            // StartWith makes subscribers see an empty workspace before any per-window unit
            // arrives. An exception thrown by BuildDesktopLayout reaches the subject as OnError,
            // which ends the stream.
            _perWindowLayoutStreamProvider.PerWindowLayoutStream
              .ObserveOn(_schedulerProvider.ThreadPool)
              .Select(BuildDesktopLayout)
              .StartWith(_emptyLayoutUnit)
              .Subscribe(_desktopLayoutStreamSubject);
        }

        private DesktopLayoutStreamUnit BuildDesktopLayout(PerWindowLayoutStreamUnit unit)
        {
            var layoutItemsFromStorage = unit.WindowLayoutItems.Select(storableWindow =>
            {
                // If running value is there we want to keep it in model (so we don't dispose it)
                if (storableWindow.Running?.Dto != null)
                {
                    return storableWindow.Running;
                }

                // The IsUnloaded flag is set on the object that MakeCopy returns, not on
                // storableWindow.Saved.Dto. The mapping dictionaries and UpdatedOn are passed on
                // as the same references.
                if (storableWindow.Saved?.Dto != null)
                {
                    var savedWindow = storableWindow.Saved.Dto.MakeCopy();
                    savedWindow.IsUnloaded = true;

                    return new WindowLayoutItem
                    {
                        Dto = savedWindow,
                        AreaToAppKeyMapping = storableWindow.Saved.AreaToAppKeyMapping,
                        AreaToInnerLayoutMapping = storableWindow.Saved.AreaToInnerLayoutMapping,
                        AreaToContextsMapping = storableWindow.Saved.AreaToContextsMapping,
                        AreaToTagsMapping = storableWindow.Saved.AreaToTagsMapping,
                        UpdatedOn = storableWindow.Saved.UpdatedOn
                    };
                }

                // An entry with neither a running nor a saved DTO becomes null and is filtered
                // out. The Windows array and both merges therefore only see items that have a Dto.
                return null;
            }).Where(x => x != null).ToArray();

            // The windows keep the storage order of layoutItemsFromStorage. Each build gets a
            // fresh WorkspaceDto with the same id, name and version as the empty unit.
            var workspaceDto = new WorkspaceDto
            {
                WorkspaceId = _workspaceId,
                IsUnloaded = false,
                Name = "Autobahn",
                Version = 1,
                Windows = layoutItemsFromStorage.Select(wli => wli.Dto).ToArray()
            };

            try
            {
                // The seed dictionary is mutated in place and returned from each step. For
                // example, if window A maps "left" to "x" and window B maps "left" to "y", the
                // result keeps "left"→"x" and logs a warning naming B.
                var areaToAppKeyMapping = layoutItemsFromStorage.Aggregate(new Dictionary<string, string>(), (current, next) =>
                {
                    foreach (var kvp in next.AreaToAppKeyMapping)
                    {
                        try
                        {
                            current.Add(kvp.Key, kvp.Value);
                        }
                        catch (ArgumentException)
                        {
                            // current[kvp.Key] is the value already kept from an earlier window,
                            // so the log shows both the kept and the rejected app key.
                            Log.WarnFormat("AreaToAppKey mapping already contains app key " +
                                           $"for area: {kvp.Key} - {current[kvp.Key]}, but it " +
                                           $"has duplicated mapping: {kvp.Value} from " +
                                           $"[id: {next.Dto?.WindowId}, title: {next.Dto?.Title}] " +
                                           $"window");
                        }
                    }

                    return current;
                });

                // As in the app-key merge, a duplicate area key is logged and skipped, so the first
                // window in storage order keeps the area's tags.
                var areaToTagsMapping = layoutItemsFromStorage.Aggregate(new Dictionary<string, IImmutableSet<string>>(), (current, next) =>
                {
                    foreach (var kvp in next.AreaToTagsMapping)
                    {
                        if (current.ContainsKey(kvp.Key))
                        {
                            Log.Warn("AreaToTags mapping already contains tags " +
                                     $"for area: {kvp.Key}, skipping duplicated mapping from " +
                                     $"[id: {next.Dto?.WindowId}, title: {next.Dto?.Title}] " +
                                     $"window");
                            continue;
                        }

                        current.Add(kvp.Key, kvp.Value);
                    }

                    return current;
                });

                // The unit always holds exactly one workspace, paired with the two merged
                // mappings.
                var layoutUnit = new DesktopLayoutStreamUnit(Enumerable.Repeat(workspaceDto, 1),
                  areaToAppKeyMapping, areaToTagsMapping);
                return layoutUnit;
            }
            catch (Exception e)
            {
                // With FailDockingAsserts set, the rethrow propagates out of the Select and errors
                // the stream. Otherwise the empty layout is emitted and the stream keeps running.
                Log.Error("Error on building desktop layout", e);

                if (_commandLineArguments.FailDockingAsserts)
                {
                    throw;
                }

                return _emptyLayoutUnit;
            }
        }

        /// <summary>
        /// Reads _workspaceId, so it must be called only after Initialize has assigned it.
        /// Otherwise the workspace id is the field's default value.
        /// </summary>
        private DesktopLayoutStreamUnit CreateEmptyLayoutUnit()
        {
            var workspaceDto = new WorkspaceDto
            {
                WorkspaceId = _workspaceId,
                IsUnloaded = false,
                Name = "Autobahn",
                Version = 1,
                Windows = new WindowDto[0]
            };

            var layoutUnit = new DesktopLayoutStreamUnit(Enumerable.Repeat(workspaceDto, 1),
              new Dictionary<string, string>(), new Dictionary<string, IImmutableSet<string>>());
            return layoutUnit;
        }

        /// <summary>
        /// A buffer size of 1 keeps only the latest layout for replay.
        /// </summary>
        private readonly ReplaySubject<DesktopLayoutStreamUnit> _desktopLayoutStreamSubject = new ReplaySubject<DesktopLayoutStreamUnit>(1);
        private readonly IPerWindowLayoutStreamProvider _perWindowLayoutStreamProvider;
        private readonly Applications.Contracts.AppLaunch.Magneto.IDefaultMagnetoWorkspaceIdProvider _defaultMagnetoWorkspaceIdProvider;
        private readonly ISchedulerProvider _schedulerProvider;
        private readonly ICommandLineArguments _commandLineArguments;
        private UiKey _workspaceId;
        private DesktopLayoutStreamUnit _emptyLayoutUnit;
        private static readonly ILog Log = LogManager.GetLogger(typeof(LegacyLayoutStreamProvider));
    }
}
