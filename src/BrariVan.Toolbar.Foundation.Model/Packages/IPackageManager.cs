/*
 * Declares five async overloads that install or update a package and return it. Each takes a
 * progress sink for IProgressStatus reports and a CancellationToken.
 */
using System.Threading.Tasks;
using System;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using System.Threading;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;

namespace BrariVan.Toolbar.Foundation.Model.Packages;

public interface IPackageManager
{
    /// <summary>
    /// The overloads differ only in how the package is named: a launch message, a packaged app with
    /// a location, an app key with or without a location, or a ready OnlinePackageInfo.
    /// </summary>
    Task<IPackage> InstallOrUpdatePackage(IPackagedAppLaunchMessage launchMessage, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken);
    Task<IPackage> InstallOrUpdatePackage(IPackagedApp packagedApp, IPackageLocation packageLocation, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken);
    Task<IPackage> InstallOrUpdatePackage(string appKey, IPackageLocation packageLocation, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken);
    Task<IPackage> InstallOrUpdatePackage(string appKey, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken);
    Task<IPackage> InstallOrUpdatePackage(OnlinePackageInfo packageInfo, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken);
}
