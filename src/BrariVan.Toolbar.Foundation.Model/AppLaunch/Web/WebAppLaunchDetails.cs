/*
 * Stores a web app's window and session settings as read-only values set once by the constructor.
 * WebApp fills it from the app details. WebBrowserAppLauncher reads the engine, authentication
 * type, session and scroll settings to build a browser app's properties. WebApplicationRunner
 * reads the window size, resizing and initial state.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Browser window and session settings of a web app, as its launch reads them.
    /// </summary>
    public sealed class WebAppLaunchDetails : IWebAppLaunchDetails
    {
        /// <summary>
        /// All but the last two arguments are required and positional. Several neighbours share a
        /// type, such as width and height or preloadEnabled and launchExclusively, so swapped
        /// arguments still compile.
        /// </summary>
        public WebAppLaunchDetails(bool isResizable, ScrollBarMode scrollBarMode, bool useAdkWrapper, int width, int height,
            AppInitialWindowState initialWindowState, BrowserTechnology browserTechnology, bool trackTimeout, TimeSpan? sessionTimeout,
            WebAuthenticationType startupAuthenticationType, ExpiredSsoCookieStrategy expiredSsoCookieStrategy, bool preloadEnabled,
            bool launchExclusively, string customStartupScript, bool omitAppmarketUrlParameter,
            string[] samlCookieDomains = null, bool analyticInjection = false)
        {
            IsResizable = isResizable;
            ScrollBarMode = scrollBarMode;
            UseAdkWrapper = useAdkWrapper;
            Width = width;
            Height = height;
            InitialWindowState = initialWindowState;
            BrowserTechnology = browserTechnology;
            TrackTimeout = trackTimeout;
            // Null when the app sets no session timeout; it is passed unchanged to the browser
            // properties.
            SessionTimeout = sessionTimeout;
            StartupAuthenticationType = startupAuthenticationType;
            ExpiredSsoCookieStrategy = expiredSsoCookieStrategy;
            PreloadEnabled = preloadEnabled;
            LaunchExclusively = launchExclusively;
            CustomStartupScript = customStartupScript;
            OmitAppmarketUrlParameter = omitAppmarketUrlParameter;
            // The array is stored as given, not copied, and stays null when omitted, so readers
            // must allow for null.
            SamlCookieDomains = samlCookieDomains;
            AnalyticInjection = analyticInjection;
        }

        public bool IsResizable { get; }
        public ScrollBarMode ScrollBarMode { get; }
        public bool UseAdkWrapper { get; }
        public int Width { get; }
        public int Height { get; }
        public BrowserTechnology BrowserTechnology { get; }
        public bool TrackTimeout { get; }
        public TimeSpan? SessionTimeout { get; }
        public AppInitialWindowState InitialWindowState { get; }
        public WebAuthenticationType StartupAuthenticationType { get; }
        public ExpiredSsoCookieStrategy ExpiredSsoCookieStrategy { get; }
        public bool PreloadEnabled { get; }
        public bool LaunchExclusively { get; }
        public string CustomStartupScript { get; }
        public bool OmitAppmarketUrlParameter { get; }
        public string[] SamlCookieDomains { get; }
        public bool AnalyticInjection { get; }
    }
}
