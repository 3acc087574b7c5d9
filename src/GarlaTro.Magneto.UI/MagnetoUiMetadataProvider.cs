/*
 * Registers the Magneto shell's user interface with the host's registration container: the
 * preferences and menu regions, the status bar, and the window, tab and title machinery.
 * Initialize runs four registration passes in a fixed order. Each pass adds singletons, factories
 * and metadata builders. Most entries use two lambdas: the first gathers dependencies from the
 * repository into an anonymous object, and the second builds the instance from it. Entries find
 * one another by prerequisite. Private keyed prerequisites separate the menu and status bar
 * presentation providers and the aggregated window strategy, and interface casts fix which factory
 * type a later entry asks for. A nested initializer merges the flat style templates into the
 * application resources, with light or dark colors chosen from the installed theme.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;
using BrariVan.Controls.ThemeSupport;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;
using GarlaTro.Application.Contracts;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.Magneto.UI.Magnetism;
using GarlaTro.Magneto.UI.Menu;
using GarlaTro.Magneto.UI.Menu.Components;
using GarlaTro.Magneto.UI.Menu.ViewModels;
using GarlaTro.Magneto.UI.Preferences;
using GarlaTro.Magneto.UI.Properties;
using GarlaTro.Magneto.UI.StatusBar;
using GarlaTro.Magneto.UI.StatusBar.Models;
using GarlaTro.Magneto.UI.TitleRegistry;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.Magneto.UI.Windows.TabContainer;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Builders;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.Prerequisites;
using GarlaTro.UI.Modularity.RegionAdapters;
using GarlaTro.UI.Modularity.ViewParts;
using GarlaTro.UI.Utility;
using GarlaTro.UI.Windows.Strategies;
using GarlaTro.UI.WinAPI;
using Xceed.Wpf.AvalonDock.Docking.Contracts;

using ApplicationMenuRegionBuilder = BrariVan.Shell.Contracts.Modularity.Builders.ApplicationMenuRegionBuilder;
using KeyboardService = BrariVan.Toolbar.Foundation.UI.Services.KeyboardService.KeyboardService;

namespace GarlaTro.Magneto.UI
{
    /// <summary>
    /// Every registration is made from Initialize. The nested types are created only through those
    /// registrations.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class MagnetoUiMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        /// Key for the menu presentation provider. The registration in RegisterMenu and the lookup
        /// for MagnetoTabComponentUiFactory in RegisterWindow both use this field.
        /// </summary>
        private static readonly Prerequisite<IViewPartPresentationProvider> MenuPresentationProviderPrerequisite =
            new KeyedPrerequisite<Prerequisites, IViewPartPresentationProvider>(Prerequisites.MenuPart);

        /// <summary>
        /// Both presentation providers are registered as IViewPartPresentationProvider, so only the
        /// enum key keeps the status bar provider apart from the menu one.
        /// </summary>
        private static readonly Prerequisite<IViewPartPresentationProvider> StatusBarPresentationProviderPrerequisite =
            new KeyedPrerequisite<Prerequisites, IViewPartPresentationProvider>(Prerequisites.StatusBarPart);

        /// <summary>
        /// Key for the WindowStrategyAggregator. TabContainerComponentPartFactory asks for the
        /// aggregator with this key, while the aggregator itself wraps the unkeyed IWindowStrategy.
        /// </summary>
        private static readonly Prerequisite<IWindowStrategy> WindowStrategyPrerequisite = new KeyedPrerequisite<Prerequisites, IWindowStrategy>(Prerequisites.MagnetoWindowStrategy);

        /// <summary>
        /// Key values for the keyed prerequisites above. The enum and the fields are both private,
        /// so no other class can name these keys.
        /// </summary>
        private enum Prerequisites
        {
            MenuPart,
            StatusBarPart,
            MagnetoWindowStrategy
        }

        /// <summary>
        /// Its constructor does all the work, as a side effect on the application's resources. The
        /// instance keeps no state afterwards.
        /// </summary>
        private class ViewTemplateInitializer
        {
            /// <summary>
            /// Loads the flat style templates and swaps each nested default color dictionary for
            /// the light or dark set. Only after that swap does it merge the result into
            /// Application.Current.Resources.
            /// </summary>
            public ViewTemplateInitializer(InstalledTheme installedTheme)
            {
                // Setting Source makes WPF load this XAML, and the dictionaries it merges, as this
                // dictionary is constructed.
                var templatesDictionary = new ResourceDictionary
                                          {
                                              Source = new Uri("pack://application:,,,/BrariVan;component/FlatStyle/FlatStyle.xaml", UriKind.Absolute),
                                          };
                // The suffix test ignores case and any prefix, so a nested source ending in
                // component/FlatStyle/DefaultFlatThemeColors.xaml matches and one ending in
                // DarkThemeColors.xaml does not. The walk is lazy. Each match's children are read
                // only after the loop below has replaced them, so the walk then goes into the
                // theme dictionary instead of the old default colors.
                var dictionariesToUpdateTheme = GetElementAndChildren(templatesDictionary, dictionary => dictionary.MergedDictionaries)
                                               .Where(dictionary => dictionary.Source.AbsoluteUri.EndsWith("component/FlatStyle/DefaultFlatThemeColors.xaml", StringComparison.OrdinalIgnoreCase));

                // One theme dictionary is built here and added to every matching dictionary, so
                // all matches share that single instance.
                var themeDictionary = GetThemeResourceDictionary(installedTheme);
                foreach (var dictionary in dictionariesToUpdateTheme)
                {
                    // Clearing first drops the default colors merged there. The theme colors are
                    // then the only merged dictionary left in each match.
                    dictionary.MergedDictionaries.Clear();
                    dictionary.MergedDictionaries.Add(themeDictionary);
                }

                // Added last to the merged list. WPF searches later merged dictionaries first, so
                // these templates take precedence over any merged dictionary added before them.
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(templatesDictionary);
            }

            private ResourceDictionary GetThemeResourceDictionary(InstalledTheme installedTheme)
            {
                // Only Day maps to the light colors. Every other InstalledTheme value,
                // including any added later, falls back to the dark colors.
                var themeSource = "pack://application:,,,/BrariVan;component/FlatStyle/Theme/" +
                                  (installedTheme == InstalledTheme.Day
                                     ? "LightThemeColors.xaml"
                                     : "DarkThemeColors.xaml");

                return new ResourceDictionary
                       {
                           Source = new Uri(themeSource, UriKind.Absolute),
                       };
            }

            /// <summary>
            ///     Walks a tree in a depth-first-search fashion, yielding each element before its children.
            /// </summary>
            private static IEnumerable<T> GetElementAndChildren<T>(T root, Func<T, IEnumerable<T>> childGetter, bool checkForCircularReferences = false) where T : class
            {
                // With no circular check, no set is created. An element reachable along two paths
                // is then yielded twice, and a cycle would recurse without end, so callers must
                // pass true for graphs that may loop.
                var checkedElements = checkForCircularReferences ? new HashSet<T>() : null;
                return GetElementAndChildren(root, childGetter, checkedElements);
            }

            /// <summary>
            /// A recursive iterator. Each nesting level wraps the one below, so an element at depth
            /// d passes through d + 1 iterators before it reaches the caller.
            /// </summary>
            private static IEnumerable<T> GetElementAndChildren<T>(T root, Func<T, IEnumerable<T>> childGetter, ISet<T> checkedElements) where T : class
            {
                // When a set is given, Add returns false for an element already visited, and that
                // element and its whole subtree are skipped. When there is no set, every element
                // is walked.
                if (checkedElements == null || checkedElements.Add(root))
                {
                    yield return root;
                    // childGetter runs only when the consumer asks for the element after the root.
                    // That is what lets the constructor above replace a root's children between
                    // the two steps.
                    foreach (var child in childGetter(root))
                    {
                        foreach (var innerChild in GetElementAndChildren(child, childGetter, checkedElements))
                            yield return innerChild;
                    }
                }
            }
        }

        /// <summary>
        /// Metadata for the tab control region component, registered through RegisterBuilder in
        /// RegisterWindow.
        /// </summary>
        private class TabControlRegionComponentFactoryMetadataBuilder : IMetadataBuilder
        {
            /// <summary>
            /// Builds the component with no children, a tooltip whose factory prerequisite holds
            /// null, and a controller typed as a container of Magneto tab components. Both UiKey
            /// arguments are empty, and the last argument is the tab control region factory key.
            /// </summary>
            public BaseMetadata Build()
                => new ComponentMetadata(
                    new BaseComponentItemMetadata[]
                    {
                        ChildrenMetadata.Empty,
                        new ToolTipMetadata(new ValuePrerequisite<IFactory<IController, object, object>>(null)),
                        new ControllerMetadata(typeof(IContainerController<IMagnetoTabComponent>))
                    },
                    UiKey.Empty,
                    UiKey.Empty,
                    WellKnownMagnetoFactoryKeys.TabControlRegionComponentFactoryKey);
        }

        /// <summary>
        /// Preferences run first, then the menu, the status bar and the window. The preferences
        /// pass names IViewRegionKeyMetadataProcessor, which is registered later in RegisterWindow,
        /// but only inside a lambda that this class does not call.
        /// </summary>
        protected override void Initialize()
        {
            RegisterPreferences();
            RegisterMenu();
            RegisterStatusBar();
            RegisterWindow();
        }

        /// <summary>
        /// Registers the menu regions and their presentation provider. The provider is keyed by
        /// MenuPresentationProviderPrerequisite and is consumed by the tab UI factory in
        /// RegisterWindow.
        /// </summary>
        private void RegisterMenu()
        {
            // Registered with a Theme requirement. The constructor's only parameter is the
            // InstalledTheme, which picks light colors for Day and dark colors for any other
            // value.
            RegisterSingleton<ViewTemplateInitializer>().Requires(WellKnownUiPrerequisites.Theme);

            // menu part injections
            RegisterSingleton<IUiComponent>(() => new MagnetoMenuRegionComponent(MenuRegionBuilder.Key,
                                                                                 UiKey.Empty)).HandlesMultiple();

            // The alias at the top binds ApplicationMenuRegionBuilder to the BrariVan shell
            // contracts type. This component and the preferences region clone in
            // RegisterPreferences therefore both use that builder's key.
            RegisterSingleton<IUiComponent>(() => new MagnetoMenuRegionComponent(ApplicationMenuRegionBuilder.Key,
                                                                                 UiKey.Empty)).HandlesMultiple();

            // Declares the application menu key as a view part repository root. The provider below
            // asks for its repository under this same key, and the status bar pass does the same
            // with its own key.
            RegisterSingleton(() => ApplicationMenuRegionBuilder.Key)
                .Handles(new ViewPartRepositoryRootKeyDefinitionPrerequisite());

            // The provider receives the view part repository rooted at the application menu key,
            // the core TaskFactory and a new item view model factory of its own.
            RegisterSingleton(repository => new
                                            {
                                                ViewPartRepository = repository.Get<IViewPartRepository>(
                                                    new ViewPartRepositoryPrerequisite(ApplicationMenuRegionBuilder.Key)),
                                                TaskFactory = repository.Get<TaskFactory>(WellKnownCorePrerequisites.TaskFactory)
                                            },
                              context => new MenuPresentationProvider(context.ViewPartRepository,
                                                                      new MagnetoMenuItemViewModelFactory(),
                                                                      context.TaskFactory))
                .Handles(MenuPresentationProviderPrerequisite);

            // Both menu component factories get TaskScheduler.Default, the thread pool scheduler,
            // rather than a UI scheduler. HandlesMultiple places them alongside the other
            // IUiComponentFactory registrations in this class.
            RegisterSingleton(() => new MagnetoMenuRegionComponentFactory(TaskScheduler.Default))
                .HandlesMultiple<IUiComponentFactory>();

            RegisterSingleton(() => new MagnetoMenuCommandComponentFactory(TaskScheduler.Default))
                .HandlesMultiple<IUiComponentFactory>();
        }

        /// <summary>
        /// Mirrors the menu pass for the status bar, with its own root key and a provider keyed by
        /// StatusBarPresentationProviderPrerequisite.
        /// </summary>
        private void RegisterStatusBar()
        {
            // Status bar part injections
            RegisterSingleton(() => new StatusBarComponent(StatusBarRegionBuilder.Key,
                                                           UiKey.Empty))
                                                                               .HandlesMultiple<IUiComponent>();

            RegisterSingleton(() => StatusBarRegionBuilder.Key)
                .Handles(new ViewPartRepositoryRootKeyDefinitionPrerequisite());

            // Unlike the menu provider, this one gets no item view model factory. It receives only
            // the repository rooted at the status bar key and the core TaskFactory.
            RegisterSingleton(repository => new
                                            {
                                                ViewPartRepository = repository.Get<IViewPartRepository>(
                                                    new ViewPartRepositoryPrerequisite(StatusBarRegionBuilder.Key)),
                                                TaskFactory = repository.Get<TaskFactory>(WellKnownCorePrerequisites.TaskFactory)
                                            },
                              context => new StatusBarPresentationProvider(context.ViewPartRepository,
                                                                           context.TaskFactory))
                .Handles(StatusBarPresentationProviderPrerequisite);

            // Two type-based registrations, both added to the IUiComponentFactory set.
            RegisterSingleton<IUiComponentFactory, StatusBarComponentFactory>()
                .HandlesMultiple();
            RegisterSingleton<IUiComponentFactory, StatusBarItemComponentFactory>()
                .HandlesMultiple();
        }

        /// <summary>
        /// Several entries here feed later ones through the type they are registered or cast as.
        /// The window factory and the component instance factory feed
        /// MagnetoWindowComponentUiFactory. The part factory feeds the component instance factory.
        /// The tab instance and view factories feed MagnetoTabComponentUiFactory.
        /// </summary>
        private void RegisterWindow()
        {
            // Region components for the desktop and work area keys. Like every region component in
            // this class, they pass UiKey.Empty as the second key.
            RegisterSingleton<IUiComponent>(() => new ViewRegionComponent(DesktopRegionBuilder.Key,
                                                                          UiKey.Empty)).HandlesMultiple();

            RegisterSingleton<IUiComponent>(() => new ViewRegionComponent(WorkAreaRegionBuilder.Key,
                                                                          UiKey.Empty)).HandlesMultiple();

            // One bridge registered under both interfaces. InProcMagnetoWindowFactory receives it
            // as ICloseAllWindowsActionDetector.
            RegisterSingleton<CloseAllWindowsActionBridge>()
                .Handles<ICloseAllWindowsConsumer>()
                .Handles<ICloseAllWindowsActionDetector>()
                .WithDisposingInstance();

            // Another single bridge under two interfaces. MagnetoWindowComponentInstanceFactory
            // receives its IRibbonWindowLauncherService side.
            RegisterSingleton<RibbonWindowLauncherBridge>()
                .Handles<IRibbonWindowLauncherService>()
                .Handles<IRibbonWindowRequestConsumer>();

            // The aggregator gets an array in a fixed order: first the unkeyed IWindowStrategy,
            // then a MagnetoWindowStrategy built from the window group repository, the message
            // subscriber and a controller factory per window component.
            RegisterSingleton(repository => new
                                            {
                                                WindowStrategy = repository.Get<IWindowStrategy>(),
                                                Subscriber = repository.Get<IWindowMessageSubscriber>(),
                                                Repository = repository.Get<IWindowGroupRepository>(),
                                                ControllerFactory = repository.GetFactory<IMagnetoWindowComponent, IWindowMagnetismController>(),
                                                UiScheduler = repository.Get<TaskScheduler>(WellKnownUiPrerequisites.UiScheduler)
                                            },
                              context => new WindowStrategyAggregator(new IWindowStrategy[]
                                                                      {
                                                                          context.WindowStrategy,
                                                                          new MagnetoWindowStrategy(context.Repository,
                                                                                                    context.Subscriber,
                                                                                                    context.ControllerFactory),
                                                                      }))
                .Handles(WindowStrategyPrerequisite);

            RegisterSingleton<INativeHandleHostFactory, NativeHandleHostFactory>();

            // WithDependencyOverride supplies the DefaultSerializer prerequisite to this factory.
            RegisterSingleton<IRemoteMagnetoWindowHostFactory, RemoteMagnetoWindowHostFactory>()
                .WithDependencyOverride(WellKnownInfrastructurePrerequisites.DefaultSerializer);

            // Remote tabs count as on here only if every CrossProcessDockingEnabled contribution
            // is true and a tab host id was provided. All over an empty array is true, so with no
            // contributions only the host id decides. For example, [] with a host id gives true,
            // and [true, false] gives false. MagnetoWindowFactory below uses Any() && All instead,
            // where [] gives false.
            RegisterSingleton(r => new
                                   {
                                       TaskFactory = r.Get<TaskFactory>(WellKnownUiPrerequisites.UiTaskFactory),
                                       WindowsApi = WinApi.DpiDepend,
                                       UseRemoteTabs = r.Get<bool[]>(WellKnownMagnetoPrerequisites.CrossProcessDockingEnabled.ToMultiple()),
                                       IsTabHostIdProvided = r.Get<bool>(WellKnownMagnetoPrerequisites.IsTabHostProvidedPrerequisite)
                                   },
                              c => new MagnetoModalLandingRegistry(c.WindowsApi,
                                                                   c.TaskFactory,
                                                                   c.UseRemoteTabs.All(x => x) && c.IsTabHostIdProvided))
                .HandlesMultiple<IUiComponentHandler>();

            // The strategy combines the drag degradation handler with the forced software
            // rendering flag. It is exposed as IShowWindowContentWhileDraggingStrategy, the form
            // InProcMagnetoWindowFactory asks for.
            RegisterSingleton(r => new
                                   {
                                       DragFullWindowDegradationHandler = r.Get<IDragFullWindowDegradationHandler>(),
                                       SoftwareRenderingForced = r.Get<bool>(WellKnownUiPrerequisites.ForceSoftwareRenderingPrerequisite)
                                   },
                              c => new ShowWindowContentWhileDraggingStrategy(c.DragFullWindowDegradationHandler,
                                                                              c.SoftwareRenderingForced))
               .Handles<IShowWindowContentWhileDraggingStrategy>()
               .WithDisposingInstance();

            // Title bar group moving uses Any: one true contribution turns it on, and an empty
            // array gives false. For example, [false, true] enables it, whereas the remote tab and
            // docking flags need every value true. The factory is registered under its own class,
            // and MagnetoWindowFactory below asks for it by that type.
            RegisterSingleton(repository => new
                                            {
                                                IconExtractor = repository.Get<IIconExtractor>(),
                                                WindowsApi = repository.Get<IWindowsApi>(),
                                                UseTitleBarForGroupMoving = repository.Get<bool[]>(WellKnownMagnetoPrerequisites.TitleBarGroupMovingEnabled.ToMultiple()),
                                                ShowWindowContentStrategy = repository.Get<IShowWindowContentWhileDraggingStrategy>(),
                                                CloseAllDetector = repository.Get<ICloseAllWindowsActionDetector>(),
                                                LayoutMenuVmFactory = repository.Get<IFactory<ILayoutMenuVm>>(),
                                                GesturesEnabled = repository.Get<bool>(WellKnownUiPrerequisites.EnableGesturesPrerequisite),
                                                KeyboardService = repository.Get<IKeyboardService>()
                                            },
                              c => new InProcMagnetoWindowFactory(c.LayoutMenuVmFactory,
                                                                  c.WindowsApi,
                                                                  c.IconExtractor,
                                                                  c.CloseAllDetector,
                                                                  c.UseTitleBarForGroupMoving.Any(x => x),
                                                                  c.ShowWindowContentStrategy,
                                                                  c.GesturesEnabled,
                                                                  c.KeyboardService));

            // The proxy receives the Magneto host id through this override.
            RegisterSingleton<IRemoteViewNotificationService, RemoteViewNotificationServiceProxy>()
                .WithDependencyOverride(WellKnownMagnetoPrerequisites.MagnetoHostIdPrerequisite);

            // The layout provider and the remote window factory below both take the ambassador app
            // instance id override.
            RegisterSingleton<IRemoteWindowLayoutProvider, RemoteWindowLayoutProvider>()
                .WithDependencyOverride(WellKnownMagnetoPrerequisites.MagnetoAmbassadorAppInstanceIdPrerequisite);

            // Registered only under its concrete class, for MagnetoWindowFactory below. Its host
            // id override is tied to the name magnetoHostId.
            RegisterSingleton<RemoteMagnetoWindowFactory>()
                .WithDependencyOverride(WellKnownMagnetoPrerequisites.MagnetoAmbassadorAppInstanceIdPrerequisite)
                .WithDependencyOverride(WellKnownMagnetoPrerequisites.MagnetoHostIdPrerequisite, "magnetoHostId");

            // MagnetoWindowFactory receives the in-process and remote factories, the host id and
            // the remote dock manager flag. Its remote tabs flag needs at least one
            // CrossProcessDockingEnabled contribution, all true: [] gives false, [true] gives
            // true, and [true, false] gives false. The cast registers it as the
            // IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>> that
            // MagnetoWindowComponentUiFactory asks for as its container provider.
            RegisterSingleton(repository => new
                                            {
                                                UseRemoteTabs = repository.Get<bool[]>(WellKnownMagnetoPrerequisites.CrossProcessDockingEnabled.ToMultiple()),
                                                MagnetoHostId = repository.Get<string>(WellKnownMagnetoPrerequisites.MagnetoHostIdPrerequisite),
                                                RemoteDockManagerEnabled = repository.Get<bool>(WellKnownRemoteTabsPrerequisites.RemoteDockManagerEnabled),
                                                InProcMagnetoWindowFactory = repository.Get<InProcMagnetoWindowFactory>(),
                                                RemoteMagnetoWindowFactory = repository.Get<RemoteMagnetoWindowFactory>()
                                            },
                              context => (IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>>)new MagnetoWindowFactory(
                                  context.UseRemoteTabs.Any() &&
                                  context.UseRemoteTabs.All(x => x),
                                  context.MagnetoHostId,
                                  context.RemoteDockManagerEnabled,
                                  context.InProcMagnetoWindowFactory,
                                  context.RemoteMagnetoWindowFactory));

            // Registered under this interface so MagnetoTabComponentUiFactory can fetch it as its
            // view factory.
            RegisterSingleton<IFactory<ComponentContext, Task<IMagnetoWindowTabComponentView>>>(() => new MagnetoTabComponentViewFactory());

            // Magnetism uses All without Any, so an empty contribution array leaves it enabled: []
            // gives true, and [true, false] gives false. The cast makes this the IFactory that
            // MagnetoTabComponentUiFactory requests as its component factory.
            RegisterSingleton(repository => new
                                            {
                                                IsMagnetismEnabled = repository.Get<bool[]>(WellKnownMagnetoPrerequisites.MagnetismEnabled.ToMultiple()),
                                                WindowNavigationStatusService = repository.Get<IWindowNavigationStatusService>()
                                            },
                              context => (IFactory<ComponentContext, IMagnetoTabParentComponent, IMagnetoWindowTabComponentView, IMagnetoTabComponent>)
                                  new MagnetoTabComponentInstanceFactory(context.IsMagnetismEnabled.All(x => x),
                                                                         context.WindowNavigationStatusService));

            // IWindowsTitleRegistry is consumed twice below, by MultiComponentTitleProvider and by
            // TabContainerComponentPartFactory.
            RegisterSingleton<IWindowsTitleRegistry, WindowsTitleRegistry>();
            RegisterSingleton<IOpenWindowsRequestRegistrator, OpenWindowsRequestRegistrator>();
            RegisterSingleton<ILayoutsTitleRegistry, LayoutsTitleRegistry>();
            RegisterSingleton(repository => new
                              {
                                  AutoGeneratedWindowNamesEnabled = repository
                                     .Get<bool[]>(
                                         WellKnownMagnetoPrerequisites
                                            .AutoGeneratedWindowNamesEnabled
                                            .ToMultiple()),
                                  WindowsTitleRegistry = repository.Get<IWindowsTitleRegistry>()
                              },
                           context => new MultiComponentTitleProvider(
                               context.AutoGeneratedWindowNamesEnabled.Any() &&
                               context.AutoGeneratedWindowNamesEnabled.All(x => x),
                               context.WindowsTitleRegistry))
                           .Handles<IMultiComponentTitleProvider>();

            // One bridge under both title postfix roles. TabContainerComponentPartFactory takes
            // its IWindowTitlePostfixCalculator side.
            RegisterSingleton<WindowTitlePostfixCalculatorBridge>()
               .Handles<IWindowTitlePostfixCalculator>()
               .Handles<IWindowTitlePostfixProvider>();
            // Takes the aggregated strategy through WindowStrategyPrerequisite, not the plain
            // IWindowStrategy. It builds its own thread pool TaskFactory next to the UI task
            // factory, so the part factory gets one of each. The cast makes it the PartFactory
            // that MagnetoWindowComponentInstanceFactory asks for.
            RegisterSingleton(repository => new
                              {
                                  WindowStrategyAggregator = repository.Get<IWindowStrategy>(WindowStrategyPrerequisite),
                                  UiRepository = repository.Get<IUiRepository>(WellKnownUiPrerequisites.UiRepository),
                                  UiTaskFactory = repository.Get<TaskFactory>(WellKnownUiPrerequisites.UiTaskFactory),
                                  ApplicationProxy = repository.Get<IApplicationProxy>(),
                                  MultiComponentTitleProvider = repository.Get<IMultiComponentTitleProvider>(),
                                  TabTitlePostfixCalculator = repository.Get<IWindowTitlePostfixCalculator>(),
                                  WindowsTitleRegistry = repository.Get<IWindowsTitleRegistry>()
                              }, context => (IFactory<IMagnetoWindowComponent, TabContainerComponentPartData>)
                                  new TabContainerComponentPartFactory(context.UiRepository,
                                                                       context.WindowStrategyAggregator,
                                                                       context.ApplicationProxy,
                                                                       new TaskFactory(TaskScheduler.Default),
                                                                       context.UiTaskFactory,
                                                                       context.MultiComponentTitleProvider, context.TabTitlePostfixCalculator,
                                                                       context.WindowsTitleRegistry));

            // Every flag gathered here is a single bool, unlike the bool arrays folded with All or
            // Any elsewhere. The constructor takes the services first and the title and flags
            // last, an order that differs from the gathering order. The cast registers it as the
            // ComponentFactory of MagnetoWindowComponentUiFactory.
            RegisterSingleton(repository => new
                                            {
                                                MagnetoWindowRepository = repository.Get<IMagnetoWindowRepository>(),
                                                DefaultApplicationTitle = repository.Get<string>(WellKnownApplicationPrerequisites.ApplicationTitle),
                                                PartFactory = repository.Get<IFactory<IMagnetoWindowComponent, TabContainerComponentPartData>>(),
                                                ApplicationProxy = repository.Get<IApplicationProxy>(),
                                                RibbonWindowStatusService = repository.Get<IRibbonWindowStatusService>(),
                                                RibbonWindowLaunchService = repository.Get<IRibbonWindowLauncherService>(),
                                                LayoutService = repository.Get<ILayoutService>(),
                                                WhatsNewProvider = repository.Get<IWhatsNewProvider>(),
                                                WhatsNewImageCache = repository.Get<IWhatsNewImageCache>(),
                                                WorkspacesEnabled = repository.Get<bool>(WellKnownMagnetoPrerequisites.WorkspacesEnabled),
                                                IsSecondaryAccount = repository.Get<bool>(WellKnownMagnetoPrerequisites.IsSecondaryAccount),
                                                IsAutomationEnabled = repository.Get<bool>(WellKnownMagnetoPrerequisites.IsAutomationEnabled),
                                                SecondaryLoginStatusService = repository.Get<ISecondaryLoginStatusService>(),
                                                WindowNavigationStatusService = repository.Get<IWindowNavigationStatusService>(),
                                                IsTopmostNavigationEnabled = repository.Get<bool>(WellKnownMagnetoPrerequisites.IsTopmostNavigationEnabled),
                                                Scheduler = repository.Get<TaskScheduler>(WellKnownCorePrerequisites.Scheduler),
                                                ScreenService = repository.Get<IScreenService>(),
                                                AreGesturesEnabled = repository.Get<bool>(WellKnownUiPrerequisites.EnableGesturesPrerequisite),
                                                FlyoutFactory = repository.Get<IFlyoutFactory>()
                                            },
                              c => (IFactory<ComponentContext, IMagnetoWindow, UiKey, IMagnetoWindowComponent>)
                                  new MagnetoWindowComponentInstanceFactory(c.ApplicationProxy,
                                                                            c.MagnetoWindowRepository,
                                                                            c.PartFactory,
                                                                            c.RibbonWindowStatusService,
                                                                            c.RibbonWindowLaunchService,
                                                                            c.SecondaryLoginStatusService,
                                                                            c.LayoutService,
                                                                            c.WhatsNewProvider,
                                                                            c.WhatsNewImageCache,
                                                                            c.WindowNavigationStatusService,
                                                                            c.ScreenService,
                                                                            c.Scheduler,
                                                                            c.DefaultApplicationTitle,
                                                                            c.WorkspacesEnabled,
                                                                            c.IsSecondaryAccount,
                                                                            c.IsAutomationEnabled,
                                                                            c.IsTopmostNavigationEnabled,
                                                                            c.AreGesturesEnabled,
                                                                            c.FlyoutFactory));

            // Combines the container provider and component factory registered above, window state
            // stored under the MagnetoWindowV1 key, the Suppressed exception strategy and every
            // registered activation strategy. The result joins the IUiComponentFactory set.
            RegisterSingleton(repository => new
                                            {
                                                WindowStateHandler = repository.Get<IStateHandler<MagnetoWindowComponentState>>(
                                                    new StateHandlerPrerequisite<MagnetoWindowComponentState>(WellKnownMagnetoStateKeys.MagnetoWindowV1)),
                                                ContainerProvider = repository.Get<IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>>>(),
                                                ComponentFactory = repository.Get<IFactory<ComponentContext, IMagnetoWindow, UiKey, IMagnetoWindowComponent>>(),
                                                ExceptionHandlingStrategy = repository.Get<IExceptionHandlingStrategy>(WellKnownExceptionStrategies.Suppressed),
                                                TaskFactory = repository.Get<TaskFactory>(WellKnownCorePrerequisites.TaskFactory),
                                                ActivationStrategies = repository.Get<IUiComponentActivationStrategy[]>(
                                                    new MultiplePrerequisite<IUiComponentActivationStrategy>())
                                            },
                              context => new MagnetoWindowComponentUiFactory(context.ActivationStrategies,
                                                                             context.ContainerProvider,
                                                                             context.ComponentFactory,
                                                                             context.WindowStateHandler,
                                                                             context.ExceptionHandlingStrategy,
                                                                             context.TaskFactory))
                .HandlesMultiple<IUiComponentFactory>();

            // One entry of the multiple set that both UI factories request through
            // MultiplePrerequisite. It is named there only inside lambdas, so it can be registered
            // after them.
            RegisterSingleton<IUiComponentActivationStrategy, DefaultUiComponentActivationStrategy>()
                .HandlesMultiple();

            // The tab UI factory receives both keyed presentation providers and tab state stored
            // under MagnetoWindowTabV1. It also takes the tab instance and view factories
            // registered above, the Suppressed strategy and all activation strategies.
            RegisterSingleton(repository => new
                              {
                                  StatusBarPresentationProvider = repository.Get<IViewPartPresentationProvider>(StatusBarPresentationProviderPrerequisite),
                                  MenuPresentationProvider = repository.Get<IViewPartPresentationProvider>(MenuPresentationProviderPrerequisite),
                                  TabStateHandler =
                                      repository.Get<IStateHandler<MagnetoWindowTabState>>(
                                          new StateHandlerPrerequisite<MagnetoWindowTabState>(
                                              WellKnownMagnetoStateKeys.MagnetoWindowTabV1)),
                                  ComponentFactory = repository.Get<IFactory<ComponentContext, IMagnetoTabParentComponent, IMagnetoWindowTabComponentView, IMagnetoTabComponent>>(),
                                  ComponentViewFactory =
                                      repository.Get<IFactory<ComponentContext, Task<IMagnetoWindowTabComponentView>>>(),
                                  ExceptionHandlingStrategy =
                                      repository.Get<IExceptionHandlingStrategy>(WellKnownExceptionStrategies.Suppressed),
                                  TaskFactory = repository.Get<TaskFactory>(WellKnownCorePrerequisites.TaskFactory),
                                  ActivationStrategies =
                                      repository.Get<IUiComponentActivationStrategy[]>(
                                          new MultiplePrerequisite<IUiComponentActivationStrategy>())
                              },
                           context => new MagnetoTabComponentUiFactory(context.ComponentFactory,
                                                                       context.ComponentViewFactory,
                                                                       context.TabStateHandler,
                                                                       context.ExceptionHandlingStrategy,
                                                                       context.TaskFactory,
                                                                       context.StatusBarPresentationProvider,
                                                                       context.MenuPresentationProvider,
                                                                       context.ActivationStrategies))
                .HandlesMultiple<IUiComponentFactory>();

            // Docking uses All alone, so no contributions means docking counts as enabled: []
            // gives true, and [true, false] gives false. The processor is shared by the tab region
            // adapter below and the preference factory from RegisterPreferences.
            RegisterSingleton(c => new
                                   {
                                       IsDockingEnabled = c.Get<bool[]>(WellKnownMagnetoPrerequisites.DockingEnabled.ToMultiple())
                                   },
                              c => (IViewRegionKeyMetadataProcessor)new ViewRegionKeyMetadataProcessor(
                                  c.IsDockingEnabled.All(isEnabled => isEnabled)));

            // The adapter gets its own thread pool TaskFactory rather than the core TaskFactory.
            RegisterSingleton(c => new
                                   {
                                       PrerequisiteRepository = c.Get<IPrerequisiteRepository>(),
                                       ViewRegionKeyMetadataProcessor = c.Get<IViewRegionKeyMetadataProcessor>()
                                   },
                              c => (IComponentRegionAdapter)new MagnetoWindowTabRegionAdapter(c.PrerequisiteRepository,
                                                                                              c.ViewRegionKeyMetadataProcessor,
                                                                                              new TaskFactory(TaskScheduler.Default)))
                .HandlesMultiple();

            // Registers the tab-less and tabbed window content, views and builders before the tab
            // control region metadata and its UI factory.
            RegisterMagnetoWindowFactories();

            RegisterBuilder(new TabControlRegionComponentFactoryMetadataBuilder());

            // The tab control region UI factory uses TaskScheduler.Default directly and keeps its
            // region state under the TabControlRegionV1 key.
            RegisterSingleton(repository => new
                              {
                                  TabRegionStateHandler =
                                      repository.Get<IStateHandler<TabControlRegionComponentState>>(
                                          new StateHandlerPrerequisite<TabControlRegionComponentState>(
                                              WellKnownMagnetoStateKeys.TabControlRegionV1)),
                                  RibbonWindowStatusService =
                                      repository.Get<IRibbonWindowStatusService>(),
                                  LayoutService = repository.Get<ILayoutService>(),
                                  WindowNavigationStatusService = repository.Get<IWindowNavigationStatusService>()
                              },
                           context => new TabControlRegionComponentUiFactory(context.TabRegionStateHandler,
                                                                             TaskScheduler.Default,
                                                                             context.RibbonWindowStatusService,
                                                                             context.LayoutService,
                                                                             context.WindowNavigationStatusService))
               .HandlesMultiple<IUiComponentFactory>();

            // A factory rather than a singleton: InProcMagnetoWindowFactory asks for
            // IFactory<ILayoutMenuVm>, and the UI task factory is supplied as an override to each
            // LayoutMenuVm it makes.
            RegisterFactory<ILayoutMenuVm, LayoutMenuVm>().WithDependencyOverride(WellKnownUiPrerequisites.UiTaskFactory);
            // One bridge under both layout interfaces. ILayoutService is what the component
            // instance factory and the tab control region factory receive.
            RegisterSingleton<LayoutServiceBridge>()
                .Handles<ILayoutService>().Handles<ILayoutServiceConsumer>();

            // Both the What's New bridge and the image cache below take the core Scheduler
            // override. The component instance factory receives them as IWhatsNewProvider and
            // IWhatsNewImageCache.
            RegisterSingleton<WhatsNewProviderBridge>()
                .WithDependencyOverride(WellKnownCorePrerequisites.Scheduler)
                .Handles<IWhatsNewConsumer>()
                .Handles<IWhatsNewProvider>();

            RegisterSingleton<IFlyoutFactory, FlyoutFactory>();

            RegisterSingleton<IWhatsNewImageCache, WhatsNewImageCache>().WithDependencyOverride(
                WellKnownCorePrerequisites.Scheduler);

            RegisterSingleton(r =>
                              {
                                  // The launch layout choice is parsed without regard to case. A
                                  // missing, empty or unknown value falls back to Recent and
                                  // does not throw.
                                  LayoutChoice initialLayoutChoice;
                                  if (!Enum.TryParse(r.Get<string>(WellKnownMagnetoPrerequisites.LayoutChoiceOnLaunch), true, out initialLayoutChoice))
                                  {
                                      initialLayoutChoice = LayoutChoice.Recent;
                                  }

                                  // Only the parsed layout choice and two flags reach
                                  // LayoutMenuDescriptor. It is cast so that the registered type
                                  // is ILayoutMenuDescriptor.
                                  return new
                                         {
                                             IsSecondaryAccount = r.Get<bool>(WellKnownMagnetoPrerequisites.IsSecondaryAccount),
                                             ShowRunningWindows = r.Get<bool>(WellKnownMagnetoPrerequisites.ShowRunningWindows),
                                             InitialLayoutChoice = initialLayoutChoice
                                         };
                              },
                              c => (ILayoutMenuDescriptor)new LayoutMenuDescriptor(c.IsSecondaryAccount,
                                                                                   c.ShowRunningWindows,
                                                                                   c.InitialLayoutChoice));

            // The alias at the top maps KeyboardService to the BrariVan toolbar implementation.
            // InProcMagnetoWindowFactory receives it as IKeyboardService.
            RegisterSingleton<IKeyboardService, KeyboardService>();
        }

        /// <summary>
        /// The region metadata is built here, once, and captured by the factory lambda, so the
        /// preference factory reuses this single metadata object.
        /// </summary>
        private void RegisterPreferences()
        {
            // Builds a menu-style region that carries the localized preferences title and needs an
            // applicability context. It is then cloned with the application menu builder key as
            // its region.
            var preferencesMenuRegionMetadata = new RegionBuilder()
                                               .WithComponentKey(UiKey.Create("Magneto menu preferences region."))
                                               .WithRequiredApplicabilityContext()
                                               .WithTitle(Resources.PreferencesWindowTitle)
                                               .WithStyle(RegionStyle.Menu)
                                               .Build()
                                               .CloneWithRegion(ApplicationMenuRegionBuilder.Key);

            // Region component for the preferences region itself.
            RegisterSingleton<IUiComponent>(() => new ViewRegionComponent(PreferencesRegionBuilder.Key,
                                                                          UiKey.Empty)).HandlesMultiple();

            // The generic arguments name the dependency and the product. The first lambda fetches
            // the metadata processor. The second builds the factory from the menu metadata above,
            // the Preferences order constant and the thread pool scheduler.
            RegisterSingleton<IViewRegionKeyMetadataProcessor, MagnetoPreferenceComponentFactory>(c => c.Get<IViewRegionKeyMetadataProcessor>(),
                                                                                                  processor => new
                                                                                                         MagnetoPreferenceComponentFactory(
                                                                                                             processor,
                                                                                                             preferencesMenuRegionMetadata,
                                                                                                             WellKnownApplicationMenuOrder.Preferences,
                                                                                                             TaskScheduler.Default))
                                               .HandlesMultiple<IUiComponentFactory>();
        }

        /// <summary>
        /// Sets up two tab-less window factories that share one content type and state key, and one
        /// tabbed window factory.
        /// </summary>
        private void RegisterMagnetoWindowFactories()
        {
            // Registered with plain Register rather than RegisterSingleton. The tab-less window
            // builders name this content type as their content prerequisite.
            Register(c => new
                          {
                              UiRepository = c.Get<IUiRepository>(WellKnownUiPrerequisites.UiRepository),
                              UiTaskFactory = c.Get<TaskFactory>(WellKnownUiPrerequisites.UiTaskFactory),
                              RemoteDockManagerEnabled = c.Get<bool>(WellKnownRemoteTabsPrerequisites.RemoteDockManagerEnabled)
                          },
                     c => new DefaultTabLessMagnetoContainerComponentContent(c.UiRepository, c.UiTaskFactory,
                                                                            c.RemoteDockManagerEnabled));

            // Registers a factory that builds one view model per IViewController passed to it.
            // Every view model shares the drop target repository and both task factories captured
            // here. The tabbed window builder at the end asks for exactly this IFactory type.
            RegisterSingleton(repository => new
                              {
                                  UiTaskFactory = repository.Get<TaskFactory>(WellKnownUiPrerequisites.UiTaskFactory),
                                  TaskFactory = repository.Get<TaskFactory>(WellKnownCorePrerequisites.TaskFactory),
                                  Repository = repository.Get<IDropTargetAreaElementRepository>()
                              },
                           context =>
                                   new DelegateFactory<IViewController, DefaultMagnetoContainerComponentTabbedContentViewModel>(x =>
                                                                                                                                new
                                                                                                                                    DefaultMagnetoContainerComponentTabbedContentViewModel(x,
                                                                                                                                                                                           context
                                                                                                                                                                                              .Repository,
                                                                                                                                                                                           context
                                                                                                                                                                                              .TaskFactory,
                                                                                                                                                                                           context
                                                                                                                                                                                              .UiTaskFactory)).AsFactory());

            // Both views are tied to the UI scheduler, since WPF elements can only be used on the
            // thread that created them.
            Register<DefaultMagnetoContainerComponentTabbedContentViewModelView>().WithScheduler(WellKnownUiPrerequisites.UiScheduler);
            Register<DefaultTabLessMagnetoContainerComponentContentView>().WithScheduler(WellKnownUiPrerequisites.UiScheduler);

            // Detached tab-less windows are the only ones styled as tool windows. The default
            // tab-less factory keeps ViewStyle.Default.
            RegisterWindowFactory(WellKnownMagnetoFactoryKeys.DetachedTabLessWindowFactoryKey, ViewStyle.ToolWindow);

            RegisterWindowFactory(WellKnownMagnetoFactoryKeys.DefaultTabLessWindowFactoryKey);

            // Tabbed window builder. Content comes from the view model factory above and the view
            // from the tabbed view registration. Layout is stored as
            // DefaultMagnetoTabbedContainerViewModelStateV2 under the V2 tabbed state key.
            RegisterBuilder(new DesktopRegionBuilder().AddViewRegion(new ViewRegionBuilder().WithIcon(WellKnownUiPrerequisites.ApplicationIcon).WithContent
                                                                                                <DefaultMagnetoContainerComponentTabbedContentViewModel>(
                                                                                                    new Prerequisite<IFactory<IViewController,
                                                                                                            DefaultMagnetoContainerComponentTabbedContentViewModel>>())
                                                                                              .WithContentView(new Prerequisite
                                                                                                                   <DefaultMagnetoContainerComponentTabbedContentViewModelView>())
                                                                                              .WithLayout<DefaultMagnetoContainerComponentTabbedContentViewModel,
                                                                                                     DefaultMagnetoTabbedContainerViewModelStateV2>(
                                                                                                  WellKnownMagnetoStateKeys.DefaultTabbedMagnetoWindowContentStateV2)
                                                                                              .AsFactory(WellKnownMagnetoFactoryKeys.TabbedWindowFactoryKey)));
        }

        /// <summary>
        /// Each call registers one desktop region builder with a single view region. All calls
        /// share the tab-less content, the view and the DefaultTabLessMagnetoWindowContentStateV1
        /// state key. Windows from both tab-less factories therefore save layout under the same key
        /// and differ only by factory key and style.
        /// </summary>
        private void RegisterWindowFactory(UiKey factoryKey, ViewStyle viewStyle = ViewStyle.Default)
        {
            RegisterBuilder(new DesktopRegionBuilder().AddViewRegion(new ViewRegionBuilder().WithIcon(WellKnownUiPrerequisites.ApplicationIcon).WithContent
                                                                                                <DefaultTabLessMagnetoContainerComponentContent>(
                                                                                                    new Prerequisite<
                                                                                                        DefaultTabLessMagnetoContainerComponentContent>())
                                                                                              .WithContentView(new Prerequisite
                                                                                                                   <DefaultTabLessMagnetoContainerComponentContentView>())
                                                                                              .WithLayout<DefaultTabLessMagnetoContainerComponentContent,
                                                                                                     DefaultMagnetoTabLessContainerViewModelState>(
                                                                                                  WellKnownMagnetoStateKeys.DefaultTabLessMagnetoWindowContentStateV1)
                                                                                              .WithStyle(viewStyle)
                                                                                              .AsFactory(factoryKey)));
        }
    }
}
