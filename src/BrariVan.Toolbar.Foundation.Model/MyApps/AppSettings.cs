/*
 * Holds one app's settings (key, position, startup flag, default location names and custom
 * locations) as a value that Newtonsoft.Json reads and writes under the names given in the
 * JsonProperty attributes. All values are set in the constructor, and the setters are private.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
	public class AppSettings : IAppSettingsDto
	{
		public AppSettings(string appKey, int position, string defaultLocationName, string defaultPackageLocationName, bool launchOnStartup, ILocationDto[] customLocations = null)
		{
			Argument.RequireNotNull(appKey, "appKey");
			AppKey = appKey;
			Position = position;
			DefaultLocationName = defaultLocationName;
			DefaultPackageLocationName = defaultPackageLocationName;
			LaunchOnStartup = launchOnStartup;
			// A null or omitted customLocations argument becomes an empty array, so an instance
			// built here can be enumerated without a null check.
			CustomLocations = customLocations ?? new ILocationDto[0];
		}

		[JsonProperty(PropertyName = "applicationKey")]
		public string AppKey { get; private set; }

		[JsonProperty(PropertyName = "position")]
		public int Position { get; private set; }

		[JsonProperty(PropertyName = "launchOnStartup")]
		public bool LaunchOnStartup { get; private set; }

		[JsonProperty(PropertyName = "defaultLocationName")]
		public string DefaultLocationName { get; private set; }

		[JsonProperty(PropertyName = "defaultPackageLocationName")]
		public string DefaultPackageLocationName { get; private set; }

		/// <summary>
		/// The JSON name is "location", not a name that matches the property.
		/// </summary>
		[JsonProperty(PropertyName = "location")]
		public ILocationDto[] CustomLocations { get; private set; }

		/// <summary>
		/// Custom locations are left out of this text.
		/// </summary>
		public override string ToString()
		{
			return string.Format("AppKey: {0}, Position: {1}, LaunchOnStartup: {2}, DefaultLocationName: {3}, DefaultPackageLocationName: {4}", AppKey, Position, LaunchOnStartup, DefaultLocationName, DefaultPackageLocationName);
		}
	}
}
