/*
 * Exposes one read-only boolean, NoLayout, and offers no way to set it through this interface.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface INoLayoutFlagProvider
	{
		bool NoLayout { get; }
	}
}
