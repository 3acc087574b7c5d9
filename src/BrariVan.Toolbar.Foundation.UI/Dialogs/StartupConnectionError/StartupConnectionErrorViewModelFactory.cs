/*
 * Creates connection-error view models from its four injected services and remembers the one made
 * last. Each Create replaces the remembered instance, and GetCurrent returns it, or null before
 * the first Create.
 */
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Services.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.StartupConnectionError
{
    public class StartupConnectionErrorViewModelFactory : IStartupConnectionErrorViewModelFactory
    {
        private readonly IProxySettingsService _proxySettingsService;
        private readonly IClientDiagnosticsReportGenerator _reportGenerator;
        private readonly ISupportService _supportService;
        private readonly IClientDiagnosticsReportService _reportService;
        private IStartupConnectionErrorViewModel _startupConnectionErrorViewModel;

        public StartupConnectionErrorViewModelFactory(
            IProxySettingsService proxySettingsService, 
            IClientDiagnosticsReportGenerator reportGenerator,
            ISupportService supportService,
            IClientDiagnosticsReportService reportService)
        {
            _proxySettingsService = proxySettingsService;
            _reportGenerator = reportGenerator;
            _supportService = supportService;
            _reportService = reportService;
        }

        public IStartupConnectionErrorViewModel Create()
        {
            // The assignment both stores the new view model for GetCurrent and returns it.
            return _startupConnectionErrorViewModel = new StartupConnectionErrorViewModel(_proxySettingsService, _reportGenerator, _supportService, _reportService);
        }

        public IStartupConnectionErrorViewModel GetCurrent()
        {
            return _startupConnectionErrorViewModel;
        }
    }
}
