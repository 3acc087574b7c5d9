using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Applications.Contracts
{
    /// <summary>
    /// A launchable app as shown in the toolbar, with its location, visibility and user preference
    /// settings.
    /// </summary>
    public interface IToolbarApp: ILaunchable
    {
        /// <summary>
        /// Link to further information about the app.
        /// </summary>
        string MoreInfoUrl { get; }
        bool SupportCustomLocations { get; }
        bool SupportsLaunchOnStartup { get; }
        bool SupportsSecondaryLogin { get; }
        bool AllowView { get; }
        bool IsDesktopService { get; }
        bool IsEmbeddedApp { get; }
        bool IsToolbarComponent { get; }
        bool IsAttachedApp { get; }
        bool IsLogsRetrievalEnabled { get; }
        bool CanRunWithoutWebSso { get; }
        /// <summary>
        /// All locations of the app.
        /// </summary>
        AppLocation[] Locations { get; }

        /// <summary>
        /// Contains all of the defined predefined locations
        /// </summary>
        AppLocation[] PredefinedLocations { get; }

        /// <summary>
        /// Contains all the available custom locations
        /// </summary>
        AppLocation[] CustomLocations { get; }

        /// <summary>
        /// Keys of apps that act as plugins of this app.
        /// </summary>
        string[] PluginAppKeys { get; }

        bool LaunchOnStartup { get; }

        /// <summary>
        /// Ordering position of the app.
        /// </summary>
        int Position { get; }

        string DefaultLocationName { get; }

        bool IsShortcut { get; }

        bool IsFavorite { get; }

        bool IsVisibleInMyApps { get; }

        bool IsFeatured { get; }

        /// <summary>
        /// Folder holding the app's logs.
        /// </summary>
        string LogDirectory { get; }
        
        /// <summary>
        /// Gets a value indicating whether we should ask the backend to repair the applciation
        /// when it is not working
        /// </summary>
        bool CanRepairApp { get; }

        /// <summary>
        /// Whether the app supports multiple configurations.
        /// </summary>
        bool IsMultiConfigApp { get; }

        /// <summary>
        /// Gets a value that indicates whether app could be launched in exclusive mode w/o occupying single instance slot.
        /// </summary>
        bool LaunchExclusively { get;  }

        /// <summary>
        /// Null when no update time is known.
        /// </summary>
        DateTimeOffset? LastUpdated { get; }

        List<MyApps.AppAttribute> Attributes { get;  }

        AppRestrictions AppRestrictions { get; }

        int Rank { get; }

        string LongName { get; }

        /// <summary>
        /// Builds the settings object sent to the server.
        /// </summary>
        IAppSettingsDto GetServerRepresentation();

        /// <summary>
        /// URL suggested as the starting value for a new custom location.
        /// </summary>
        string GetDefaultUrlForCustomLocation();

        /// <summary>
        /// Hides ILaunchable.CidpSupported with its own definition.
        /// </summary>
        new bool CidpSupported { get; }
    }
}
