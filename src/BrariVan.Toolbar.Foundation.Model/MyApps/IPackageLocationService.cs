/*
 * Declares how to find where a packaged app's package comes from. The only member takes the app
 * and returns an IPackageLocation.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;
using BrariVan.Toolbar.Foundation.Model.Packages.Verification;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.MyApps;

public interface IPackageLocationService
{
    /// <summary>
    /// alias defaults to null, so callers may pass just the app.
    /// </summary>
    IPackageLocation GetPackageLocation(IPackagedApp app, string alias = null);
}
