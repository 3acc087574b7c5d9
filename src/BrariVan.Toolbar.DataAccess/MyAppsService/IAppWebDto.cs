namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// Web application window and browser settings. Some members are settable, unlike most
    /// catalogue DTOs.
    /// </summary>
    public interface IAppWebDto
    {
        bool Resizable { get; }
        bool OneWindowPerApp { get; }
        /// <summary>
        /// Null or if CEF, PackageCefMinusPatcher,PackageCefMinus4656Patcher,PackageCef2626Patcher, Handle them as CEF
        /// </summary>
        BrowserEngineTypeDto BrowserEngineType { get; }


        /// <summary>
        /// Window geometry is separate from the two apply-default flags.
        /// </summary>
        IWindowPropertiesDto WindowProperties { get; }

        BrowserContainerTypeDto ContainerType { get; }

        string BrowserEnginePackageAlias { get; }

        // Must be either null or real enum value otherwise (WpfContinuousMouseDragEvents etc)
        ScrollBarModeDto? ScrollBarMode { get; }

        StartupAuthenticationTypeDto? StartupAuthenticationType { get; }

        ExpiredSsoCookieStrategyDto? ExpiredSsoCookieStrategy { get; }

        WarmUpStatusDto WarmUpStatus { get; }

        AppInitialWindowState InitialWindowState { get; }

        bool IsPopup { get; }

        bool ApplyDefaultLayout { get; }

        bool ApplyDefaultSize { get; }

        CloseConfirmationStatus CloseConfirmationStatus { get; set; }


        /// <summary>
        ///     Whenever true, App url should not be appended with additional parameters,e.g appsuite=&lt;app_key&gt;
        /// </summary>
        bool OmitAppmarketUrlParameter { get; set; }

        /// <summary>
        /// Override original SAML cookie domains
        /// </summary>
        string[] SamlCookieDomains { get; set; }

        /// <summary>
        /// Support CIDP instead of legacy reverse-proxy authentication
        /// </summary>
        string CidpSupported { get; set; }
    }
}
