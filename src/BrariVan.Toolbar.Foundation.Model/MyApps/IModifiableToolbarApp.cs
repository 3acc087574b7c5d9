using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    /// <summary>
    /// The apps cache's view of an app: the server details it was built from and the local
    /// changes the cache replays on it.
    /// </summary>
    public interface IModifiableToolbarApp : IToolbarApp
    {
        IAppDetails AppDetails { get; }

        void SetLaunchOnStartup(bool appLaunchesOnStartup);

        void SetPosition(int position);

        void SetVisibleInMyApps();

        void AddCustomLocation(string locationName, string locationUrl);

        void ModifyCustomLocation(AppLocation location, string locationName, string locationUrl);

        void DeleteCustomLocation(AppLocation location);

        void RestrictLaunch(LaunchRestrictionReason reason);

        void SetDefaultLocationName(string newDefaultLocationName);
    }
}
