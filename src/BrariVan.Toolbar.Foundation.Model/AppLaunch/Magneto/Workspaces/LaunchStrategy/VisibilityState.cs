/*
 * Three visibility levels, active, visible and invisible, numbered 0 to 2.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
	internal enum VisibilityState
	{
		Active = 0,

		Visible = 1,

		Invisible = 2,
	}
}
