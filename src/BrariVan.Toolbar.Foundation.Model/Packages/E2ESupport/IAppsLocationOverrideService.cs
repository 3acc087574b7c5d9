/*
 * Declares a lookup that returns a location override record for an app key.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport;

public interface IAppsLocationOverrideService
{
    AppLocationOverrideDto GetOverride(string appKey);
}
