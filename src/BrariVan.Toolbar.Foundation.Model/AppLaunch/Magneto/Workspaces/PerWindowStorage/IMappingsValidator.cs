/*
 * Declares mapping checks: a full validation of one storable window, and a lookup of app keys that
 * lack an area mapping within a single layout item.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface IMappingsValidator
	{
		StorableWindowMappingsValidationResult Validate(StorableWindow storableWindow);

		string[] GetMissingAppKeyToAreaMappings(WindowLayoutItem windowLayoutItem);
	}
}
