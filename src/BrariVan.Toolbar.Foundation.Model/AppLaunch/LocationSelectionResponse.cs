/*
 * Result of asking the user for a location: the chosen location and whether to keep it as the
 * default. Default is one shared instance with no location, and the location launch step compares
 * against it by reference.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public class LocationSelectionResponse
    {
        public static LocationSelectionResponse Default = new LocationSelectionResponse(null, false);

        public LocationSelectionResponse(AppLocation location, bool useThisLocationAlways)
        {
            Location = location;
            UseThisLocationAlways = useThisLocationAlways;
        }

        public AppLocation Location { get; }
        public bool UseThisLocationAlways { get; }
    }
}
