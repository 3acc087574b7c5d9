/*
 * Creates a tray icon controller for a given tray icon, handing it the dependencies this factory
 * holds. The cog menu item provider factory is invoked once per Create call. The shutdown and main
 * window services are passed on as deferred factories, so they are not resolved here.
 */
using System;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;

namespace BrariVan.Toolbar.UI.Services.TrayIcon
{
    internal class TrayIconControllerFactory : ITrayIconControllerFactory
    {
        /// <summary>
        /// The Lazy computes its value at most once, on first access, and the same instance is
        /// shared by every controller this factory creates.
        /// </summary>
        private readonly Lazy<IShutdownService> _shutdownServiceFactory;
        private readonly Func<ICogMenuItemProvider> _cogMenuItemProviderFactory;
        /// <summary>
        /// Passed on uninvoked, so each controller decides when to obtain the main window service.
        /// </summary>
        private readonly Func<IMainWindowService> _mainWindowServiceFactory;
        private readonly IApplication _application;
        private readonly IToolbarContext _toolbarContext;

        public TrayIconControllerFactory(Lazy<IShutdownService> shutdownServiceFactory,
            Func<ICogMenuItemProvider> cogMenuItemProviderFactory, Func<IMainWindowService> mainWindowServiceFactory, IApplication application,
            IToolbarContext toolbarContext)
        {
            _shutdownServiceFactory = shutdownServiceFactory;
            _cogMenuItemProviderFactory = cogMenuItemProviderFactory;
            _mainWindowServiceFactory = mainWindowServiceFactory;
            _application = application;
            _toolbarContext = toolbarContext;
        }

        public ITrayIconController Create(IToolbarTrayIcon toolbarTrayIcon)
        {
            // The cog provider factory runs once per Create call, before the controller is
            // constructed.
            return new TrayIconController(_shutdownServiceFactory,
                _mainWindowServiceFactory,
                _cogMenuItemProviderFactory.Invoke(), toolbarTrayIcon, _application, _toolbarContext);
        }
    }
}
