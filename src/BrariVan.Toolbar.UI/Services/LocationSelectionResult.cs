/*
 * Read-only pair of a chosen location and its auto-update details, both fixed in the constructor;
 * neither value is checked for null.
 */
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;

namespace BrariVan.Toolbar.UI.Services
{
	internal sealed class LocationSelectionResult
	{
		public LocationSelectionResult(
			ILocation location,
			IToolbarAutoUpdateDetailsDto autoUpdateDetails
		)
		{
			Location = location;
			AutoUpdateDetails = autoUpdateDetails;
		}

		public ILocation Location { get; }

		public IToolbarAutoUpdateDetailsDto AutoUpdateDetails { get; }
	}
}
