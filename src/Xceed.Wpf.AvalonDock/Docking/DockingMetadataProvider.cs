/*
 * Registers the docking layer's services with the container when Initialize runs. Most entries are
 * singletons. The ones whose construction needs keyed or computed values use a two-step form: the
 * first lambda gathers dependencies from the container into an anonymous bundle, and the second
 * builds the instance from that bundle. Several registrations consume one another's service types,
 * so the set only works as a whole. For example, the docking area manager factory needs the drag
 * service factory and the tab pane view model factory, and the overlay host adapter needs the
 * overlay window factory.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Controls;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders.Decorators;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.WinAPI;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using Xceed.Wpf.AvalonDock.Docking.VisualHelper;
using UiKey = BrariVan.Shell.Contracts.Modularity.UiKey;
using IWindow = GarlaTro.UI.Windows.IWindow;

namespace Xceed.Wpf.AvalonDock.Docking
{
    [ExcludeFromCodeCoverage]
    internal sealed class DockingMetadataProvider : BaseRegistrationMetadataProvider
    {
        #region Overrides of BaseRegistrationMetadataProvider

        protected override void Initialize()
        {
            // DockingApi's TaskFactory dependency is bound to the instance registered under the UI
            // task factory key, not to whatever TaskFactory would otherwise resolve.
            RegisterSingleton<IDockingApi, DockingApi>()
                .WithDependencyOverride<RegistrationBuilderDecorator<IDockingApi>, TaskFactory>(WellKnownUiPrerequisites.UiTaskFactory);

            // Both constructor flags are bools, so each override names its parameter
            // ("enableGestures", "enableAvalonDockHook") to bind the right keyed prerequisite
            // value to it.
            RegisterSingleton<IDropTargetAreaElementRepository, DropTargetAreaElementRepository>()
                .WithDependencyOverride<RegistrationBuilderDecorator<IDropTargetAreaElementRepository>, bool>(WellKnownUiPrerequisites.EnableGesturesPrerequisite, "enableGestures")
                .WithDependencyOverride<RegistrationBuilderDecorator<IDropTargetAreaElementRepository>, bool>(WellKnownUiPrerequisites.EnableAvalonDockHookPrerequisite, "enableAvalonDockHook");

            RegisterSingleton<IDockingWindowMessageSubscriber, DockingWindowMessageSubscriber>();

            // The controller factory holds no state, and each Create call returns a new
            // controller.
            RegisterSingleton<IFactory<IDockingManager, TaskScheduler, bool, IDockingManagerController>>(() => new DockingManagerControllerFactory());

            // The bundle mixes container lookups with fixed values. WinApi.Default and
            // TaskScheduler.Default are passed directly, and the exception strategy is the one
            // registered as Suppressed. Casting to the five-argument IFactory interface makes that
            // interface the registered service type, which is what consumers look up, rather than
            // DockingAreaManagerFactory.
            RegisterSingleton(c => new
                {
                    UiRepository = c.Get<IUiRepository>(WellKnownUiPrerequisites.UiRepository),
                    UiTaskFactory = c.Get<TaskFactory>(WellKnownUiPrerequisites.UiTaskFactory),
                    DragServiceFactory = c.Get<IFactory<IDockingManager, IWindow, IDragService>>(),
                    WindowApi = WinApi.Default,
                    TabRegionPaneViewModelFactory = c.Get<IFactory<IDockingAreaUiComponentElementRegistry, ITabRegionPaneViewModel>>(),
                    Strategy = c.Get<IExceptionHandlingStrategy>(WellKnownExceptionStrategies.Suppressed),
                    MouseWrapper = c.Get<IMouseWrapper>(WellKnownUiPrerequisites.Win32SyncMouse),
                    Serializer = c.Get<IDockingManagerWindowContentLayoutSerializer>(),
                    AreGesturesEnabled = c.Get<bool>(WellKnownUiPrerequisites.EnableGesturesPrerequisite)
                },
                c => (IFactory<UiKey, IWindow, IGroupingWindowComponentPart, IDockingManagerController, IDockingAreaManager>)new DockingAreaManagerFactory(c.UiRepository, c.WindowApi, c.DragServiceFactory, c.TabRegionPaneViewModelFactory, c.Strategy, c.MouseWrapper, c.UiTaskFactory, TaskScheduler.Default, c.Serializer, c.AreGesturesEnabled));

            // Each Create call builds a new DragService for the given manager and window, so drag
            // services are not shared between windows.
            RegisterSingleton<IFactory<IDockingManager, IWindow, IDragService>>(() => new DelegateFactory<IDockingManager, IWindow, IDragService>
            (
                (mgr, window) => new DragService(mgr, window)
            ));

            // One shared calculator instance serves both the overlay window factory and the
            // overlay host adapter factory below.
            RegisterSingleton<IFrameworkElementRectCalculator>(() => new FrameworkElementRectCalculator());

            // The disable flags are collected from every value supplied under the
            // TabbingEnabledDockingDisabled key. With {true, true} each overlay window is created
            // with docking disabled; with {true, false} docking stays enabled.
            RegisterSingleton(c => new
                {
                    FrameworkElementRectCalculator = c.Get<IFrameworkElementRectCalculator>(),
                    DisableDocking = c.Get<bool[]>(WellKnownDockingPrerequisites.TabbingEnabledDockingDisabled.ToMultiple()),
                    WindowsApi = WinApi.Default,
                    DropTargetModelBuilder = c.Get<IDropTargetModelBuilder>()
                },
                c =>
                new DelegateFactory<IOverlayWindowHostWindow, IOverlayWindow>(
                    wnd => new OverlayWindow(
                        c.DropTargetModelBuilder,
                        wnd,
                        c.FrameworkElementRectCalculator,
                        c.WindowsApi,
                        c.DisableDocking.Any() && c.DisableDocking.All(x => x)))
                    .AsFactory());

            // The drop-target builder disables docking when at least one flag is supplied and
            // every supplied flag is true; an empty array keeps docking on, as for the overlay
            // window above.
            RegisterSingleton(c =>
                    new
                    {
                        DisableDocking = c.Get<bool[]>(WellKnownDockingPrerequisites.TabbingEnabledDockingDisabled.ToMultiple())
                    },
                c => (IDropTargetModelBuilder)new DropTargetModelBuilder(c.DisableDocking.Any() && c.DisableDocking.All(x => x)));

            // Unlike the bundles above, this one resolves IWindowsApi from the container instead
            // of using WinApi.Default. Each created adapter wraps one window and receives the
            // shared overlay window factory.
            RegisterSingleton(c => new
            {
                VisualUtilities = c.Get<IVisualUtilities>(),
                FrameworkElementRectCalculator = c.Get<IFrameworkElementRectCalculator>(),
                OverlayWindowFactory = c.Get<IFactory<IOverlayWindowHostWindow, IOverlayWindow>>(),
                WindowsApi = c.Get<IWindowsApi>(),
            },
            c => new DelegateFactory<IWindow, IOverlayWindowHostWindow>(wnd => new OverlayWindowHostAdapter(wnd, c.VisualUtilities, c.WindowsApi, c.OverlayWindowFactory, c.FrameworkElementRectCalculator))
                .AsFactory());

            // The docking area manager bundle resolves this factory, which yields a
            // TabRegionPaneViewModel for a given element registry.
            RegisterFactory<IDockingAreaUiComponentElementRegistry, ITabRegionPaneViewModel, TabRegionPaneViewModel>();
        }

        #endregion

        /// <summary>
        /// Passes its three arguments unchanged to the DockingManagerController constructor,
        /// including the hook flag.
        /// </summary>
        internal class DockingManagerControllerFactory : IFactory<IDockingManager, TaskScheduler, bool, IDockingManagerController>
        {
            #region Implementation of IFactory<in IDockingManager,in TaskScheduler,in bool,out IDockingManagerController>

            public IDockingManagerController Create(IDockingManager dockingManager, TaskScheduler scheduler, bool enableAvalonDockHook)
            {
                return new DockingManagerController(dockingManager, scheduler, enableAvalonDockHook);
            }

            #endregion
        }
    }
}
