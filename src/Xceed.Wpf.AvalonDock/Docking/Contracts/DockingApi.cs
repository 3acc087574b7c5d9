/*
 * Carries out programmatic docking requests keyed by UiKey. Drop docks a source window's docking
 * area into a pane of a recipient window, and DropOut pulls a tab out into a floating window. Each
 * method resolves its controllers from the UI repository on the calling thread, then waits on a
 * controller promise and does the layout work in a continuation on the UI task factory's
 * scheduler. Drop finds its targets through an overlay host created for the recipient window and
 * the drop target model builder. A target that can't be found is logged as a warning and ends the
 * returned task without error.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    internal sealed class DockingApi : IDockingApi
    {
        private static readonly ILog Logger = LogManager.GetLogger<DockingApi>();

        private readonly IDropTargetModelBuilder _dropTargetModelBuilder;
        private readonly IFactory<IWindow, IOverlayWindowHostWindow> _overlayWindowHostFactory;
        private readonly IUiRepository _uiRepository;
        private readonly TaskFactory _uiTaskFactory;
        /// <summary>
        /// Used only for the cast step in Drop, which keeps that step off the UI scheduler.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        public DockingApi(
            IDropTargetModelBuilder dropTargetModelBuilder,
            IFactory<IWindow, IOverlayWindowHostWindow> overlayWindowHostFactory,
            IUiRepository uiRepository,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(dropTargetModelBuilder, nameof(dropTargetModelBuilder));
            Guard.ArgumentIsNotNull(overlayWindowHostFactory, nameof(overlayWindowHostFactory));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));

            _dropTargetModelBuilder = dropTargetModelBuilder;
            _overlayWindowHostFactory = overlayWindowHostFactory;
            _uiRepository = uiRepository;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        #region Implementation of IDockingApi

        public Task Drop(UiKey recipientAreaId, UiKey sourceWindowId, DropTargetType where)
        {
            // Both lookups run before any task exists. The source key must resolve to a docking
            // area controller provider and the recipient key to a window.
            Guard.IsTrue(_uiRepository.TryResolveController(sourceWindowId, out IDockingAreaControllerProvider sourceWindowDockingAreaControllerProvider), "Cannot resolve sourceDockingAreaControllerProvider");
            Guard.IsTrue(_uiRepository.TryResolveController(recipientAreaId, out IWindow recipientWindow), "Cannot resolve recipientWindow");

            // ContinueWith without options also runs after a faulted or cancelled promise. Reading
            // Result then rethrows, so a failed promise or a failed cast faults the returned task.
            return sourceWindowDockingAreaControllerProvider.ControllerPromise
                .ContinueWith(
                    controllerTask => (IDockingAreaManager)controllerTask.Result,
                    _backgroundTaskScheduler)
                .ContinueWith(
                    sourceDockingAreaManagerTask =>
                        {
                            var sourceWindowDockingAreaManager = sourceDockingAreaManagerTask.Result;
                            var overlayWindowHost = _overlayWindowHostFactory.Create(recipientWindow);
                            // Matches the area whose pane holds an anchorable with a ContentId
                            // equal to the recipient key's string. It yields null when none match
                            // and throws when two or more match.
                            var dropArea = overlayWindowHost.GetDropAreas().SingleOrDefault(
                                da => da.AnchorablePane.Children.Any(la => la.ContentId == recipientAreaId.ToString()));
                            if (dropArea == null)
                            {
                                Logger.WarnFormat("Cannot find recipient with id: {0}", recipientAreaId);
                                return;
                            }

                            var dropTargetModelContainer = _dropTargetModelBuilder.Build(dropArea, overlayWindowHost);

                            // AnchorablePaneDockInside maps to the Center target. Any other type
                            // takes the first Docking entry with that Type, so a type that isn't
                            // offered leaves drop null and reaches the warning.
                            var drop = where == DropTargetType.AnchorablePaneDockInside ?
                            dropTargetModelContainer.Center :
                            dropTargetModelContainer.Docking.FirstOrDefault(dt => dt.Type == where);

                            if (drop != null)
                            {
                                sourceWindowDockingAreaManager.DropTo(drop);
                                return;
                            }

                            Logger.WarnFormat(
                                "Target: {0} is not found among available for recipient id: {1}",
                                where,
                                recipientAreaId);
                            return;
                        },
                    _uiTaskFactory.Scheduler);
        }

        public Task DropOut(UiKey areaId)
        {
            Guard.IsTrue(
                _uiRepository.TryResolveController(areaId, out IDockingAreaControllerProvider tabDockingAreaControllerProvider),
                "Cannot resolve tabDockingAreaControllerProvider");

            // The continuation goes straight to the UI scheduler with no background step, and
            // reading Result faults the task if the promise failed.
            return tabDockingAreaControllerProvider.ControllerPromise.ContinueWith(
                dockingAreaControllerTask =>
                    {
                        // Searches every descendant of the tab area's root panel for the
                        // anchorable whose ContentId equals the area key's string. A duplicate
                        // ContentId makes SingleOrDefault throw.
                        var tabLayoutAnchorable = ((IDockingAreaRootLayoutElement)dockingAreaControllerTask.Result.TabRegionPaneViewModel.DockingAreaRootLayoutModel).RootPanel
                            .Descendents()
                            .OfType<LayoutAnchorable>()
                            .SingleOrDefault(la => la.ContentId == areaId.ToString());
                        if (tabLayoutAnchorable != null)
                        {
                            tabLayoutAnchorable.DropOutManager.StartDraggingFloatingWindowForContent(tabLayoutAnchorable);
                            return;
                        }

                        Logger.WarnFormat("Cannot find LayoutAnchorable for areaId: {0}", areaId);
                    },
                _uiTaskFactory.Scheduler);
        }

        #endregion
    }
}
