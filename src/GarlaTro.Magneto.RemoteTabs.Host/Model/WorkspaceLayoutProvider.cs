using Guard = BrariVan.Common.Guard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Utility class that helps to create a <see cref="WindowLayoutData"/> from a <see cref="UiComponentLayout"/>.
    /// </summary>
    internal sealed class WorkspaceLayoutProvider : IWorkspaceLayoutProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<WorkspaceLayoutProvider>();

        private readonly ILayoutController _layoutController;
        private readonly IWindowsWatcher _windowsWatcher;
        private readonly IStateHandler<WindowLayout> _windowLayoutExtractor;
        private readonly IStateHandler<DockableDto> _windowContentLayoutExtractor;
        private readonly IStateHandler<ContentStateContainer> _contentStateContainerExtractor;
        private readonly IRemoteViewsController _remoteViewsController;

        private readonly TaskFactory _backgroundTaskFactory;

        public WorkspaceLayoutProvider(
            ILayoutController layoutController,
            IWindowsWatcher windowsWatcher,
            IStateHandler<WindowLayout> windowLayoutExtractor,
            IStateHandler<DockableDto> windowContentLayoutExtractor,
            IStateHandler<ContentStateContainer> contentStateContainerExtractor,
            IRemoteViewsController remoteViewsController,
            TaskFactory backgroundTaskFactory)
        {
            Guard.ArgumentIsNotNull(layoutController, "layoutController");
            Guard.ArgumentIsNotNull(windowsWatcher, "windowsWatcher");
            Guard.ArgumentIsNotNull(windowLayoutExtractor, "windowLayoutExtractor");
            Guard.ArgumentIsNotNull(windowContentLayoutExtractor, "windowContentLayoutExtractor");
            Guard.ArgumentIsNotNull(contentStateContainerExtractor, "contentStateContainerExtractor");
            Guard.ArgumentIsNotNull(remoteViewsController, "remoteViewsController");
            Guard.ArgumentIsNotNull(backgroundTaskFactory, "backgroundTaskFactory");

            _layoutController = layoutController;
            _windowsWatcher = windowsWatcher;
            _windowLayoutExtractor = windowLayoutExtractor;
            _windowContentLayoutExtractor = windowContentLayoutExtractor;
            _contentStateContainerExtractor = contentStateContainerExtractor;
            _remoteViewsController = remoteViewsController;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        /// <summary>
        /// Collects information about all open floating windows.
        /// </summary>
        /// <returns>Array of <see cref="WindowLayoutData"/>, each representing a top-level window.</returns>
        /// <param name="collectInnerLayouts">If <see langword="true"/>, also collects layout information
        /// about all <see cref="IRemoteView"/>s inside these windows. Otherwise they will not be included.</param>
        public Task<WindowLayoutData[]> CollectWindows(bool collectInnerLayouts = true)
        {
            // Accepts every window key, so only the IsWindow check in the filtered overload
            // narrows the list.
            return CollectWindows(_ => true, collectInnerLayouts);
        }

        /// <summary>
        /// Collects information about all open floating windows with UiKeys included in <paramref name="workspaceWindowKeys"/> set.
        /// </summary>
        /// <param name="workspaceWindowKeys">UiKeys of the windows to collect.</param>
        /// <param name="collectInnerLayouts">If <see langword="true"/>, also collects layout information
        /// about all <see cref="IRemoteView"/>s inside these windows. Otherwise they will not be included.</param>
        /// <returns>Array of <see cref="WindowLayoutData"/>, each representing a top-level window from the workspace.</returns>
        public Task<WindowLayoutData[]> CollectWindows(HashSet<UiKey> workspaceWindowKeys, bool collectInnerLayouts = true)
        {
            Guard.ArgumentIsNotNull(workspaceWindowKeys, "workspaceWindowKeys");

            // The set's Contains method is used as the filter, so later changes to the set are
            // seen for as long as the filter is evaluated. An empty set gives an empty result.
            return CollectWindows(workspaceWindowKeys.Contains, collectInnerLayouts);
        }

        /// <summary>
        /// Collects information about an open floating window by its id.
        /// </summary>
        /// <param name="windowId">Id of an assumed open window.</param>
        /// <param name="collectInnerLayout">
        /// - If <see langword="true"/> and <paramref name="windowId"/> relates to an open window, also collects layout information about all
        /// <see cref="IRemoteView"/>s inside the specified floating window.
        /// Otherwise child <see cref="IRemoteView"/>s will have <see langword="null"/> stored as their state.<br/>
        /// - If the specified window is not open, result will be <see langword="null"/>.
        /// </param>
        public Task<WindowLayoutData> CollectWindowById(UiKey windowId, bool collectInnerLayout = true)
        {
            return _layoutController.GetLayoutByIdAsync(windowId)
                .ContinueWith(
                    layoutTask =>
                    {
                        // Result rethrows if the layout lookup faulted, and that fault is passed
                        // on to the returned task. A null layout for a window that is not open
                        // gives a null result.
                        UiComponentLayout savedWindow = layoutTask.Result;
                        if (savedWindow == null)
                            return ThreadingExtensions.FromValue<WindowLayoutData>(null);
                        return BuildWindowDto(savedWindow, collectInnerLayout);

                    }).Unwrap(_backgroundTaskFactory.Scheduler);
        }

        /// <summary>
        /// Collects information about all open floating windows, for which the <paramref name="windowFilter"/> returns <see langword="true"/>.
        /// </summary>
        /// <param name="windowFilter">Window filter.</param>
        /// <param name="collectInnerLayouts">If <see langword="true"/>, also collects layout information
        /// about all <see cref="IRemoteView"/>s inside these windows. Otherwise they will not be included.</param>
        /// <returns>Array of <see cref="WindowLayoutData"/>, each representing a top-level window that fits the specified filter.</returns>
        public Task<WindowLayoutData[]> CollectWindows(Func<UiKey, bool> windowFilter, bool collectInnerLayouts = true)
        {
            Guard.ArgumentIsNotNull(windowFilter, nameof(windowFilter));
            
            return _layoutController.GetLayoutAsync()
                .ContinueWith(
                    layoutTask =>
                    {
                        // Only components that the watcher reports as windows are kept, and the
                        // filter is applied to those. With the default filter this is every open
                        // window.
                        var layouts =
                            (from x in layoutTask.Result
                            where _windowsWatcher.IsWindow(x.ComponentKey) && windowFilter(x.ComponentKey)
                            select x).ToArray();

                        
                        var tasks =
                            (from savedWindow in layouts
                                select BuildWindowDto(savedWindow, collectInnerLayouts)
                            ).ToArray();

                        // ContinueWhenAll does not accept an empty task array, so the empty case
                        // has to return a completed task of its own.
                        if (tasks.Length == 0)
                        {
                            // If no tasks were started, return immediately as continuation for empty array won't be called.
                            return ThreadingExtensions.FromValue( new WindowLayoutData[0] );
                        }
                        
                        var result = new List<WindowLayoutData>();
                        // Failed or cancelled windows are logged or skipped rather than failing
                        // the whole call, so the result can be shorter than the number of matching
                        // windows. A fault from one window never faults the returned task.
                        return _backgroundTaskFactory.ContinueWhenAll(tasks,
                            continuationTask =>
                            {
                                for (int i = 0; i < continuationTask.Length; i++)
                                {
                                    Task<WindowLayoutData> task = continuationTask[i];
                                    if (task.Exception != null)
                                    {
                                        // Index i lines up with layouts because tasks was built
                                        // from layouts in the same order with one task per entry.
                                        Log.ErrorFormat("Error extracting window information from window {0}", layouts[i]);
                                        continue;
                                    }

                                    if (task.IsCanceled)
                                        continue;
                                
                                    result.Add(task.Result);
                                }

                                return result.ToArray();
                            }
                        );
                    })
                .Unwrap(_backgroundTaskFactory.Scheduler);
        }

        /// <summary>
        /// Builds one window's data. The returned task faults if reading the frame or the content
        /// fails.
        /// </summary>
        private Task<WindowLayoutData> BuildWindowDto(UiComponentLayout windowLayout, bool collectInnerLayouts)
        {
            // This read does not depend on the content chain below, so it is started first and
            // runs alongside it.
            var windowStateTask = _windowLayoutExtractor.ReadAsync(windowLayout.ComponentContainerState);
            var windowContentStateLayoutTask = ReadDockableState(windowLayout)
                    .ContinueWith(t =>
                    {
                        DockableDto dockable = t.Result;
                        // When inner layouts are not wanted, AreaLayouts is still an empty array
                        // and never null, so consumers need no null check.
                        if (collectInnerLayouts)
                        {
                            var collector = new AreaIdCollector();
                            // The visitor walks the whole dockable tree and records the AreaId of
                            // every tab. Duplicate ids are kept, so each one is requested once per
                            // occurrence.
                            dockable.Accept(collector);

                            return CollectAreaLayouts(collector.AreaIds).ContinueWith(l =>
                            {
                                return new WindowContentTaskResult() { PartsHolder = dockable, AreaLayouts = l.Result };
                            });
                        }
                        return ThreadingExtensions.FromValue(new WindowContentTaskResult() { PartsHolder = dockable, AreaLayouts = new SerializedRemoteAreaLayout[0] });
                    })
                .Unwrap(_backgroundTaskFactory.Scheduler);

            // The window frame state and the content state are read in parallel, and the DTO is
            // built only after both are done. If either task faulted, reading its Result here
            // rethrows, so this window's task faults and the caller logs and skips it.
            return _backgroundTaskFactory.ContinueWhenAll(windowStateTask, windowContentStateLayoutTask, (windowTask, contentTask) =>
                CreateDto(windowLayout.ComponentKey, windowTask.Result, contentTask.Result.PartsHolder, contentTask.Result.AreaLayouts));
        }

        private Task<DockableDto> ReadDockableState(UiComponentLayout savedWindow)
        {
            // Content is stored in two layers: the payload first yields a ContentStateContainer,
            // and its ContentState is then read as a DockableDto. The second read cannot start
            // until the first has finished.
            return
                _contentStateContainerExtractor.ReadAsync(savedWindow.PayloadState)
                    .ContinueWith(t => _windowContentLayoutExtractor.ReadAsync(t.Result.ContentState), _backgroundTaskFactory)
                    .Unwrap(_backgroundTaskFactory.Scheduler);
        }

        private Task<SerializedRemoteAreaLayout[]> CollectAreaLayouts(List<UiKey> areaIds)
        {
            var tasks =
                (from areaId in areaIds
                    select _remoteViewsController.GetAreaLayout(areaId)).ToArray();
            
            // ContinueWhenAll does not accept an empty task array, so an empty result is returned
            // directly when no areas were found.
            if (tasks.Length == 0)
            {
                return ThreadingExtensions.FromValue(new SerializedRemoteAreaLayout[0]);
            }
            
            return
                _backgroundTaskFactory.ContinueWhenAll(tasks,
                    _ =>
                    {
                        // Failed or cancelled area requests and null layouts are dropped, so the
                        // result may have fewer entries than areaIds. One failing area does not
                        // stop the others from being collected.
                        var result = new List<SerializedRemoteAreaLayout>(tasks.Length);
                        for (int i = 0; i < tasks.Length; i++)
                        {
                            Task<SerializedRemoteAreaLayout> resultTask = tasks[i];
                            if (resultTask.Exception != null)
                            {
                                // Index i lines up with areaIds because tasks was projected from
                                // areaIds one to one and in order.
                                Log.ErrorFormat("Error getting layout for area {0}", areaIds[i]);
                                continue;
                            }

                            if (resultTask.IsCanceled)
                                continue;

                            if(resultTask.Result != null)
                                result.Add(resultTask.Result);
                        }

                        return result.ToArray();
                    });
        }

        private WindowLayoutData CreateDto(UiKey windowKey, WindowLayout windowLayout, DockableDto windowContent, SerializedRemoteAreaLayout[] areaLayouts)
        {
            var windowDto = new WindowDto()
            {
                IsActive = windowLayout.IsActive,
                PartsHolder = windowContent,
                Size = windowLayout.Bounds.Size,
                Location = windowLayout.Bounds.Location,
                WindowId = windowKey,
                WindowState = windowLayout.WindowState,
                Title = windowLayout.Title,
                IsTitleOverriden = windowLayout.IsTitleOverriden,
                IsChanged = windowLayout.IsChanged,
                OpenedOnEpochTimestamp = windowLayout.OpenedOn,
                Pinned = windowLayout.PinnedOrder == null ? null : new PinnedDto { Order = windowLayout.PinnedOrder.Value },
                IsTopmost = windowLayout.IsTopmost
            };

            return new WindowLayoutData(windowDto, areaLayouts);
        }

        /// <summary>
        /// Utility class to gather all the area ids.
        /// </summary>
        private class AreaIdCollector : TabDtoVisitor
        {
            private readonly List<UiKey> _areaIds = new List<UiKey>();

            public List<UiKey> AreaIds
            {
                get { return _areaIds; }
            }

            public override void Visit(TabDto tabDto)
            {
                _areaIds.Add(tabDto.AreaId);
            }
        }

        /// <summary>
        /// Carries the content tree and its area layouts out of a single task, so both can be
        /// joined with the window state.
        /// </summary>
        private class WindowContentTaskResult
        {
            public DockableDto PartsHolder { get; set; }
            public SerializedRemoteAreaLayout[] AreaLayouts { get; set; }
        }
    }
}
