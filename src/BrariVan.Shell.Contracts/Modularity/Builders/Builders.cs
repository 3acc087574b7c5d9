using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Builders;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	/// <summary>
	/// Static class for creating well-known region builders.
	/// </summary>
	public static class Builders
	{
		/// <summary>
		/// Builds the desktop view models.
		/// </summary>
		public static DesktopRegionBuilder WithDesktop()
		{
			// Each call returns a new builder, so children added to one instance never show up in
			// another.
			return new DesktopRegionBuilder();
		}

		/// <summary>
		/// Builds the menu view models.
		/// </summary>
		public static MenuRegionBuilder WithMenu()
		{
			return new MenuRegionBuilder();
		}

		/// <summary>
		/// Builds the application menu view models.
		/// </summary>
		public static ApplicationMenuRegionBuilder WithAppMenu()
		{
			return new ApplicationMenuRegionBuilder();
		}

		/// <summary>
		/// Builds the preferences  view models.
		/// </summary>
		public static PreferencesRegionBuilder WithPreferences()
		{
			return new PreferencesRegionBuilder();
		}

		/// <summary>
		/// Builds the StatusBar view models.
		/// </summary>
		public static StatusBarRegionBuilder WithStatusBar()
		{
			return new StatusBarRegionBuilder();
		}

		/// <summary>
		/// Builds the work area view models.
		/// </summary>
		public static WorkAreaRegionBuilder WithWorkArea()
		{
			return new WorkAreaRegionBuilder();
		}
	}
}
