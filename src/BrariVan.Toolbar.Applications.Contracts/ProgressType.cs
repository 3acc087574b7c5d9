namespace BrariVan.Toolbar.Applications.Contracts
{
    /// <summary>
    /// Specifies the types of progress that can be displayed during an application's launch progress.
    /// This will determine which message will be displayed by default to the user depending on the
    /// type of application being launched.
    /// </summary>
    public enum ProgressType
    {
        /// <summary>
        /// Used when starting the launcher.
        /// </summary>
        ToolbarStartup,
        /// <summary>
        /// Used when starting a .NET based application.
        /// </summary>
        DotNetAppLaunch,

        /// <summary>
        /// Used when starting an Electron based application.(newer desktop applications), as opposed to a
        /// simple .NET one that won't render a web or other GUI framework we know about.
        /// </summary>
        ElectronAppLaunch,

        /// <summary>
        /// Used when starting a Java based application
        /// </summary>
        JavaAppLaunch,

        /// <summary>
        /// Used when starting a web based application
        /// </summary>
        WebAppLaunch,

        /// <summary>
        /// The toolbar lite startup
        /// </summary>
        ToolbarLiteStartup,

        /// <summary>
        /// Desktop shell entry point launch.
        /// </summary>
        DesktopShellAppLaunch,
        /// <summary>
        /// Desktop shell launch of a web app.
        /// </summary>
        DesktopShellWebAppLaunch,
        ExeAppLaunch,
        /// <summary>
        /// Specifies that the authentication is taking place.
        /// </summary>
        Authentication,

        /// <summary>
        /// Java launch for a packaged app.
        /// </summary>
        PackagedJavaLaunch
    }
}
