/*
 * Builds Package instances for a given app key, location and version, and supplies the services
 * each package needs. Shared services are passed on as they are, while a fresh file system and
 * output redirector are made from their factories on every Create call.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages
{
    using System;

    using BrariVan.Toolbar.Foundation.Model.AppLaunch;
    using BrariVan.Toolbar.Foundation.IO;
    using BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport;
    using BrariVan.Toolbar.Foundation.ToolbarContext;

    internal sealed class PackageFactory : IPackageFactory
    {
        private readonly Func<IFileSystem> _fileSystemFactory;
        /// <summary>
        /// Passed to each Package as the factory itself; it is not invoked here.
        /// </summary>
        private readonly Func<IAppProcessLauncher> _processLauncherServiceFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly Func<IStandardOutputRedirector> _standardOutputRedirectorFactory;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IAppsLocationOverrideService _appsLocationOverrideService;

        public PackageFactory(
            Func<IAppProcessLauncher> processLauncherServiceFactory,
            Func<IFileSystem> fileSystemFactory,
            IToolbarContext toolbarContext,
            Func<IStandardOutputRedirector> standardOutputRedirectorFactory,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IAppsLocationOverrideService appsLocationOverrideService)
        {
            _processLauncherServiceFactory = processLauncherServiceFactory;
            _fileSystemFactory = fileSystemFactory;
            _toolbarContext = toolbarContext;
            _standardOutputRedirectorFactory = standardOutputRedirectorFactory;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _appsLocationOverrideService = appsLocationOverrideService;
        }

        public IPackage Create(string appKey, string locationName, string version, string installationDirectory = null)
        {
            // When no directory is given, as in GetInstalledPackage, it is derived from the key,
            // location and version; when packages are found on disk, the caller supplies the
            // actual folder.
            installationDirectory = installationDirectory ?? _toolbarDirectoriesProvider.GetApplicationVersionDirectory(appKey, locationName, version);
            // Each call returns a new Package and nothing is cached, so two calls for the same
            // version give distinct objects.
            return new Package(appKey, locationName, version, installationDirectory, _processLauncherServiceFactory, _toolbarContext, _fileSystemFactory(), _standardOutputRedirectorFactory(), _toolbarDirectoriesProvider, _appsLocationOverrideService);
        }
    }
}
