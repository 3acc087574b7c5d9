/*
 * Action names compared case-insensitively with a direct-link URI's local path to choose what the
 * link does.
 */
namespace BrariVan.Toolbar.UI.Services.UriHandling
{
	public class DirectLinkActions
	{
		public const string LaunchToolbar = "launchToolbar";
		public const string LaunchApp = "launchApp";
		public const string AddtoMyApps = "addToMyApps";
		public const string Sharelayout = "shareLayout";
		public const string Plexus = "plexus";
	}
}
