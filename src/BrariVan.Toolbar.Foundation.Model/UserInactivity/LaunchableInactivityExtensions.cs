using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
	internal static class LaunchableInactivityExtensions
	{
		/// <summary>
		/// An app is tracked for inactivity when the service gave it an inactivity timeout.
		/// </summary>
		public static bool IsInactivityTrackable(this ILaunchable app)
		{
			return app.InactivityTimeout.HasValue;
		}
	}
}
