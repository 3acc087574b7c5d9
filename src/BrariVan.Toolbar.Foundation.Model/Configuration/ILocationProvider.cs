/*
 * Declares lookups of server locations: all environments and locations, one location by name, the
 * locations of an environment, fallbacks for a location and the leaf production locations.
 */
namespace BrariVan.Toolbar.Foundation.Model.Configuration
{
    public interface ILocationProvider
    {
        IEnvironment[] Environments
        {
            get;
        }

        ILocation[] Locations
        {
            get;
        }

        ILocation GetLocation(string name, string overrideToolbarServerUri = null, string overrideSearchServerUri = null);

        ILocation[] GetLocations(string environmentName);

        ILocation[] GetFallbackLocations(ILocation location);

        /// <summary>
        /// Unlike GetLocation, both override arguments here have no default and must always be
        /// passed, even if null.
        /// </summary>
        ILocation GetLocationGslb(string locationName, string overrideToolbarServerUri, string overrideSearchServerUri);

        // PI task 17796
        ILocation[] GetLeafProdLocations(); // synchronosly return all server locations except  replicas

    }
}
