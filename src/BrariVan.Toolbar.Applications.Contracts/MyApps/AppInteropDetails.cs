/*
 * Immutable Plexus interop flag plus the array of Plexus ids, which is assigned straight from the
 * constructor argument.
 */
namespace BrariVan.Toolbar.Applications.Contracts.MyApps
{
    public sealed class AppInteropDetails
    {
        public AppInteropDetails(bool plexusInteropEnabled, string[] plexusIds)
        {
            this.PlexusInteropEnabled = plexusInteropEnabled;
            this.PlexusIds = plexusIds;
        }

        public bool PlexusInteropEnabled { get; }
        public string[] PlexusIds { get; }
    }
}
