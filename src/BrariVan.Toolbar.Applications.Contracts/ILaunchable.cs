using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using DSADataAccess = global::BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;

namespace BrariVan.Toolbar.Applications.Contracts
{
    /// <summary>
    /// An object that can launch something: any type of application, script or executable
    /// </summary>
    public interface ILaunchable : IVisitable<ILaunchableVisitor>
    {
        /// <summary>
        /// Gets the application id
        /// </summary>
        int AppId { get; }

        /// <summary>
        /// Gets the name that should be shown to the user
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// If set to false, launching will cause an exception
        /// </summary>
        bool AllowLaunch { get; }

        /// <summary>
        /// Returns reason why app can not be launched
        /// </summary>
        LaunchRestrictionReason? LaunchRestrictionReason { get; }

        /// <summary>
        /// Kind of application, used to choose how it is launched.
        /// </summary>
        AppType Type { get; }

        /// <summary>
        /// Selects which default progress message is shown while this app launches.
        /// </summary>
        ProgressType ProgressType { get; }

        /// <summary>
        /// Whether the app is shown when users browse the catalogue.
        /// </summary>
        bool IsBrowsable { get; }

        /// <summary>
        /// Gets the application key for this application
        /// </summary>
        string AppKey { get; }

        /// <summary>
        /// Gets the release name for this application.
        /// Only should be used for referencing the app in local logs (deployment, launch, etc.)
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the description for this application
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets space delimited keyword string for the application.
        /// </summary>
        string Keywords { get; }

        /// <summary>
        /// Location used when a launch does not name one.
        /// </summary>
        AppLocation DefaultLocation { get; }

        /// <summary>
        /// Looks up a location by name.
        /// </summary>
        AppLocation GetLocation(string locationName);

        /// <summary>
        /// Raw icon image bytes.
        /// </summary>
        byte[] ImageData { get; }

        /// <summary>
        /// Gets a value indicating whether this app is running in browser
        /// when launched.
        /// </summary>
        bool IsWebApp { get; }

        /// <summary>
        /// Null when no last login time is known.
        /// </summary>
        DateTimeOffset? LastLoginTime { get; }

        /// <summary>
        /// Whether LastLoginTime should be displayed to the user.
        /// </summary>
        bool ShowLastLoginTime { get; }

        bool SkipSplashScreen { get; }

        /// <summary>
        /// Describes the startup token passed to the app, if any.
        /// </summary>
        StartupTokenDetails StartupTokenDetails { get; }

        RequiredAuthentication RequiredAuthentication { get; }

        /// <summary>
        /// Null means no inactivity timeout applies.
        /// </summary>
        TimeSpan? InactivityTimeout { get; }

        /// <summary>
        /// Whether the app runs in a single window.
        /// </summary>
        bool IsSingleWindow { get; }
        bool SkipAppTracking { get;}

        /// <summary>
        /// Gets the version of this application.
        /// CANNOT BE USED FOR COMPARISON!
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Keys of applications related to this one.
        /// </summary>
        string[] RealtedApplicationKeys { get; }

        /// <summary>
        /// Requirements the machine has to meet before launching.
        /// </summary>
        IEnumerable<ISystemRequirementDto> SystemRequirements { get; }

        /// <summary>
        /// Interop settings for this app.
        /// </summary>
        AppInteropDetails InteropDetails { get; }

        /// <summary>
        /// Indicates whether this app will support authentication with the SystemCIDP.
        /// </summary>
        bool CidpSupported { get; }
    }
}
