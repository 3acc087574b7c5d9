/*
 * Builds one DockingAreaManager per window. Shared services such as the UI repository, the Windows
 * API wrapper, the drag service factory, the schedulers and the layout serializer are received
 * once and passed to every manager. Each Create call makes its own component registry, bound to
 * the given controller and region key, and that registry is shared by the new manager and the tab
 * region pane view model that is made from it.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;
using GarlaTro.UI.WinAPI;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.UI.Contracts.Windows;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class DockingAreaManagerFactory : IFactory<UiKey, IWindow, IGroupingWindowComponentPart, IDockingManagerController, IDockingAreaManager>
    {
        private readonly IUiRepository _uiRepository;
        private readonly IWindowsApi _windowsApi;
        private readonly IFactory<IDockingManager, IWindow, IDragService> _dragServiceFactory;
        private readonly IFactory<IDockingAreaUiComponentElementRegistry, ITabRegionPaneViewModel> _tabRegionPaneViewModelFactory;
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        private readonly TaskFactory _uiTaskFactory;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly IDockingManagerWindowContentLayoutSerializer _dockableLayoutSerializer;
        private readonly bool _areGesturesEnabled;

        /// <summary>
        /// Each reference argument passes through a Guard check; areGesturesEnabled is stored as
        /// given and forwarded to each registry.
        /// </summary>
        public DockingAreaManagerFactory(
            IUiRepository uiRepository,
            IWindowsApi windowsApi,
            IFactory<IDockingManager, IWindow, IDragService> dragServiceFactory,
            IFactory<IDockingAreaUiComponentElementRegistry, ITabRegionPaneViewModel> tabRegionPaneViewModelFactory,
            IExceptionHandlingStrategy exceptionHandlingStrategy,
            IMouseWrapper mouseWrapper,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler,
            IDockingManagerWindowContentLayoutSerializer dockableLayoutSerializer,
            bool areGesturesEnabled)
        {
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));
            Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
            Guard.ArgumentIsNotNull(dragServiceFactory, nameof(dragServiceFactory));
            Guard.ArgumentIsNotNull(tabRegionPaneViewModelFactory, nameof(tabRegionPaneViewModelFactory));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));
            Guard.ArgumentIsNotNull(mouseWrapper, nameof(mouseWrapper));
            Guard.ArgumentIsNotNull(dockableLayoutSerializer, nameof(dockableLayoutSerializer));

            _uiRepository = uiRepository;
            _windowsApi = windowsApi;
            _dragServiceFactory = dragServiceFactory;
            _tabRegionPaneViewModelFactory = tabRegionPaneViewModelFactory;
            _exceptionHandlingStrategy = exceptionHandlingStrategy;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _dockableLayoutSerializer = dockableLayoutSerializer;
            _areGesturesEnabled = areGesturesEnabled;
            _mouseWrapper = mouseWrapper;
        }

        public IDockingAreaManager Create(
            UiKey windowElementRegionKey,
            IWindow windowElement,
            IGroupingWindowComponentPart groupingWindowComponentPart,
            IDockingManagerController dockingManagerController)
        {
            // A new registry is created on each call, so windows never share registry state; the
            // manager and the tab view model below get this same instance.
            var elementRegistry = new DockingAreaControllerUiComponentElementRegistry(
                _uiRepository,
                dockingManagerController,
                _dockableLayoutSerializer,
                new DelegateFactory<IDockingAreaUiComponentElementRegistry, IDropOutManager>(
                    registry =>
                        new DropOutManager(
                            _uiRepository,
                            dockingManagerController,
                            registry,
                            _exceptionHandlingStrategy,
                            _uiTaskFactory,
                            _backgroundTaskScheduler)),
                windowElementRegionKey,
                _uiTaskFactory,
                _backgroundTaskScheduler,
                _areGesturesEnabled);

            var windowVM = new DockingAreaManager(
                dockingManagerController,
                windowElement,
                elementRegistry,
                groupingWindowComponentPart,
                _windowsApi,
                _dragServiceFactory,
                _tabRegionPaneViewModelFactory.Create(elementRegistry),
                _mouseWrapper);

            return windowVM;
        }

        private readonly IMouseWrapper _mouseWrapper;
    }
}
