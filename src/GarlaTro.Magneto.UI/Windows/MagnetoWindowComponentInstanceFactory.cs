/*
 * Builds one window component per Create call by combining factory-wide services and flags with
 * the per-call context, window and container key. The constructor runs its Guard checks, then
 * stores every argument in a readonly field. Create passes those fields, the context's two task
 * factories and a fresh timer to the MagnetoWindowComponent constructor, and copies the context's
 * payload state and metadata onto the component. It then sets the title from the metadata, falling
 * back to the default title. No factory field changes after construction, so one factory can serve
 * any number of Create calls.
 */
namespace GarlaTro.Magneto.UI.Windows
{
    using System;
    using BrariVan.Common;
    using System.Threading.Tasks;
    using BrariVan.Scaffolding;
    using BrariVan.Shell.Contracts;
    using BrariVan.Shell.Contracts.Modularity;
    using GarlaTro.UI.Contracts.Application;
    using GarlaTro.UI.Modularity;
    using BrariVan.Shell.Contracts.Modularity.Builders;
    using BrariVan.Shell.Contracts.Modularity.Metadata;
    using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
    using GarlaTro.UI.Contracts.Flyout;
    using UI.Windows.TabContainer;
    using UI;
    using WhatsNew;

    internal class MagnetoWindowComponentInstanceFactory : IFactory<ComponentContext, IMagnetoWindow, UiKey, IMagnetoWindowComponent>
    {
        /// <summary>
        /// Shared by every factory instance. Each Create builds its own OneTimeThreadPoolTimer with
        /// this 15-second span, so no two components share a timer.
        /// </summary>
        private static readonly TimeSpan WindowSuspendTimeSpan = TimeSpan.FromSeconds(15);
        private readonly IApplicationProxy _applicationProxy;
        private readonly IMagnetoWindowRepository _windowRepository;
        private readonly IFactory<IMagnetoWindowComponent, TabContainerComponentPartData> _partFactory;
        private readonly IRibbonWindowStatusService _ribbonWindowStatusService;
        private readonly IRibbonWindowLauncherService _ribbonWindowLauncherService;
        private readonly ISecondaryLoginStatusService _secondaryLoginStatusService;
        private readonly ILayoutService _layoutService;
        private readonly IWhatsNewProvider _whatsNewProvider;
        private readonly IWhatsNewImageCache _whatsNewImageCache;
        private readonly IWindowNavigationStatusService _windowNavigationStatusService;
        private readonly IScreenService _screenService;
        /// <summary>
        /// Stored as given and handed to every component. Unlike the context's TaskFactory and
        /// UiTaskFactory, it is the same for all windows this factory creates.
        /// </summary>
        private readonly TaskScheduler _scheduler;
        private readonly string _defaultApplicationTitle;
        /// <summary>
        /// These five flags are fixed when the factory is built and passed unchanged to each
        /// component, so changing one for new windows needs a new factory.
        /// </summary>
        private readonly bool _workspacesEnabled;
        private readonly bool _isSecondaryAccount;
        private readonly bool _isAutomationEnabled;
        private readonly bool _isTopmostNavigationEnabled;
        private readonly bool _areGestureEnabled;
        private readonly IFlyoutFactory _flyoutFactory;

        public MagnetoWindowComponentInstanceFactory(IApplicationProxy applicationProxy,
                                                     IMagnetoWindowRepository windowRepository, 
                                                     IFactory<IMagnetoWindowComponent, TabContainerComponentPartData> partFactory,
                                                     IRibbonWindowStatusService ribbonWindowStatusService,
                                                     IRibbonWindowLauncherService ribbonWindowLauncherService,
                                                     ISecondaryLoginStatusService secondaryLoginStatusService,
                                                     ILayoutService layoutService,
                                                     IWhatsNewProvider whatsNewProvider,
                                                     IWhatsNewImageCache whatsNewImageCache,
                                                     IWindowNavigationStatusService windowNavigationStatusService,
                                                     IScreenService screenService,
                                                     TaskScheduler scheduler,
                                                     String defaultApplicationTitle,
                                                     Boolean workspacesEnabled,
                                                     Boolean isSecondaryAccount,
                                                     Boolean isAutomationEnabled,
                                                     bool isTopmostNavigationEnabled,
                                                     bool areGesturesEnabled,
                                                     IFlyoutFactory flyoutFactory)
        {
            // The checks run before any field is set, so a failing argument stops construction at
            // once. The default title goes through ArgumentIsNotEmpty because Create uses it as
            // the fallback whenever the metadata has no usable title.
            Guard.ArgumentIsNotNull(applicationProxy, "applicationProxy");
            Guard.ArgumentIsNotNull(windowRepository, "windowRepository");
            Guard.ArgumentIsNotNull(layoutService, "layoutService");
            Guard.ArgumentIsNotNull(whatsNewProvider, "whatsNewProvider");
            Guard.ArgumentIsNotNull(whatsNewImageCache, "whatsNewImageCache");
            Guard.ArgumentIsNotNull(secondaryLoginStatusService, "secondaryLoginStatusService");
            Guard.ArgumentIsNotNull(windowNavigationStatusService, "windowNavigationStatusService");
            Guard.ArgumentIsNotEmpty(defaultApplicationTitle, "defaultApplicationTitle");

            _applicationProxy = applicationProxy;
            _windowRepository = windowRepository;
            _partFactory = partFactory;
            _ribbonWindowStatusService = ribbonWindowStatusService;
            _ribbonWindowLauncherService = ribbonWindowLauncherService;
            _secondaryLoginStatusService = secondaryLoginStatusService;
            _defaultApplicationTitle = defaultApplicationTitle;
            _workspacesEnabled = workspacesEnabled;
            _isSecondaryAccount = isSecondaryAccount;
            _isAutomationEnabled = isAutomationEnabled;
            _windowNavigationStatusService = windowNavigationStatusService;
            _screenService = screenService;
            _scheduler = scheduler;
            _layoutService = layoutService;
            _whatsNewProvider = whatsNewProvider;
            _whatsNewImageCache = whatsNewImageCache;
            _isTopmostNavigationEnabled = isTopmostNavigationEnabled;
            _areGestureEnabled = areGesturesEnabled;
            _flyoutFactory = flyoutFactory;
        }

        /// <summary>
        /// The context supplies the per-window values: both task factories, the payload state and
        /// the metadata. The window and the container key go to the component unchanged.
        /// </summary>
        public IMagnetoWindowComponent Create(ComponentContext context, IMagnetoWindow window, UiKey containerUiKey)
        {
            // Argument order must match MagnetoWindowComponent's constructor. Five adjacent bool
            // flags mean that swapping two of them still compiles but passes the wrong setting.
            // The object initializer runs after the constructor, so OriginalContentState and
            // Metadata are not yet set while the constructor body executes.
            var component = new MagnetoWindowComponent(containerUiKey, DesktopRegionBuilder.Key, _applicationProxy, window, new OneTimeThreadPoolTimer(WindowSuspendTimeSpan), _windowRepository, _partFactory, context.TaskFactory, context.UiTaskFactory, _ribbonWindowStatusService, _ribbonWindowLauncherService, _layoutService, _whatsNewProvider, _whatsNewImageCache, _secondaryLoginStatusService, _windowNavigationStatusService, _screenService, _scheduler, _workspacesEnabled, _isSecondaryAccount, _isAutomationEnabled, _isTopmostNavigationEnabled, _areGestureEnabled, _flyoutFactory)
                                           {
                                               OriginalContentState = context.PayloadState,
                                               Metadata = context.Metadata
                                           };

            // A new reader per call keeps one window's title from leaking into the next. Accept
            // hands the metadata to the reader, and afterwards the reader's Title holds whatever
            // was found, which may be null or blank.
            var metadataReader = new TitleMetadataReader();
            component.Metadata.Accept(metadataReader);

            // IsNullOrWhiteSpace treats null, "" and whitespace-only text alike. A metadata title
            // of "   " gives the default title, while "Orders" is kept as is.
            component.Title = string.IsNullOrWhiteSpace(metadataReader.Title) ? _defaultApplicationTitle : metadataReader.Title;

            return component;
        }
    }
}
