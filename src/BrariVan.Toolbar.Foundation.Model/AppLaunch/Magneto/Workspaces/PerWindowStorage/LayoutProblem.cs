/*
 * Lists the kinds of layout problem. None comes first, so it is the default value 0.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public enum LayoutProblem
	{
		None,
		Unknown,
		ParsingFailed,
		MissingAreaToAppKeyMappings
	}
}
