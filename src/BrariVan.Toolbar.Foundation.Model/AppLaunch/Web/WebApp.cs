/*
 * Builds a web app's launch details once, in the constructor, from the base app details plus the
 * browser technology the caller passes. The overrides mark it as a web app that reports web launch
 * progress and supports custom locations and launch on startup.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// A web app shown in a browser engine of its technology; the style key from the web app style
    /// cache is its Magneto entry point.
    /// </summary>
    public class WebApp : MagnetoApp, IWebApp
    {
        public WebApp(IAppDetails baseDetails, IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            BrowserTechnology browserTechnology, string styleKey)
            : base(baseDetails, toolbarDirectoriesProvider, styleKey)
        {
            // Positional arguments must follow the WebAppLaunchDetails constructor order. The null
            // is customStartupScript, so web apps built here never carry a startup script.
            WebAppDetails = new WebAppLaunchDetails(baseDetails.Resizeable, baseDetails.ScrollBarMode, baseDetails.UseADKWrapper,
                baseDetails.WindowWidth, baseDetails.WindowHeight, baseDetails.InitialWindowState, browserTechnology,
                baseDetails.TrackTimeout, baseDetails.SessionTimeout, baseDetails.WebAuthenticationType, baseDetails.ExpiredSsoCookieStrategy,
                baseDetails.WebAppPreloadEnabled, baseDetails.LaunchExclusively, null, baseDetails.OmitAppmarketUrlParameter,
                baseDetails.SamlCookieDomains, baseDetails.AnalyticInjection);
        }

        public IWebAppLaunchDetails WebAppDetails { get; }

        public bool UsesBrandbar => AppDetails.UsesBrandbar;

        public override bool SupportCustomLocations => true;
        public override bool SupportsLaunchOnStartup => true;

        public override AppType Type => AppType.Web;
        public override ProgressType ProgressType => ProgressType.WebAppLaunch;

        public override void Accept(ILaunchableVisitor visitor)
        {
            // Double dispatch: passing this calls the visitor's overload for the web app type.
            visitor.Visit(this);
        }
    }
}
