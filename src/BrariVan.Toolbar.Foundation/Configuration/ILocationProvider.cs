/*
 * Declares lookups over environments and locations: the full arrays, one location by name with
 * optional server URI overrides, the locations of one environment, the fallbacks for a location, a
 * Gslb lookup and the leaf production locations. Each array member carries a CA1819 suppression
 * whose justification says the array must be deterministic.
 */
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Toolbar.Foundation.Configuration
{
    public interface ILocationProvider
    {
        [SuppressMessage("Microsoft.Design", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This interface is statically supplied and the array must be deterministic")]
        IEnvironment[] Environments { get; }

        [SuppressMessage("Microsoft.Design", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This interface is statically supplied and the array must be deterministic")]
        ILocation[] Locations { get; }

        ILocation GetLocation(string name, string overrideToolbarServerUri = null, string overrideSearchServerUri = null);

        [SuppressMessage("Microsoft.Design", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This interface is statically supplied and the array must be deterministic")]
        ILocation[] GetLocations(string environmentName);

        [SuppressMessage("Microsoft.Design", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This interface is statically supplied and the array must be deterministic")]
        ILocation[] GetFallbackLocations(ILocation location);

        /// <summary>
        /// This takes the same override pair as GetLocation, but neither parameter has a default,
        /// so every caller must pass both, even if only as null.
        /// </summary>
        ILocation GetLocationGslb(string locationName, string overrideToolbarServerUri, string overrideSearchServerUri);

        [SuppressMessage("Microsoft.Design", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This interface is statically supplied and the array must be deterministic")]
        ILocation[] GetLeafProdLocations();
    }
}
