/*
 * Finds packages on disk under an app's directory, laid out as the app directory, then location
 * folders, then version folders. Each version found is wrapped as an IPackage through the package
 * factory. Folders that hold no files are skipped at both levels. The single-package checks work
 * differently: one asks a factory-made package whether it is installed, the other only tests
 * whether the version directory exists.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using BrariVan.Toolbar.Foundation.IO;

    internal class InstalledPackagesRegistry : IInstalledPackagesRegistry
    {
        private readonly IPackageFactory _packageFactory;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IFileSystem _fileSystem;

        public InstalledPackagesRegistry(IPackageFactory packageFactory, IToolbarDirectoriesProvider toolbarDirectoriesProvider, IFileSystem fileSystem)
        {
            _packageFactory = packageFactory;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _fileSystem = fileSystem;
        }

        public InstalledPackageCollection GetInstalledPackages(string appKey)
        {
            string appPackagesDir = _toolbarDirectoriesProvider.GetApplicationDirectory(appKey);
            // For example, an app directory holding main/1.0 with files and an empty main/2.0
            // yields one package, location "main" and version "1.0", created with that folder's
            // full path.
            IEnumerable<IEnumerable<IPackage>> packages =
                _fileSystem.GetDirectoryInfos(appPackagesDir)
                    .Select(directory => new { directory, directoryPath = directory.FullName })
                    .Where(a => _fileSystem.GetFileInfos(a.directoryPath, true).Any())
                    .Select(a => new {location = a.directory.Name, directoryPath = a.directoryPath})
                    .Select(a => GetInstalledPackagesInternal(appKey, a.location, a.directoryPath));

            return new InstalledPackageCollection(packages.SelectMany(x => x));
        }

        public IPackage GetInstalledPackage(string appKey, string locationName, string version)
        {
            IPackage package = _packageFactory.Create(appKey, locationName, version);
            // The package is built at the default version directory and kept only when its own
            // IsInstalled check agrees; otherwise the result is null.
            return package.IsInstalled() ? package : null;
        }

        public bool IsPackageInstalled(string appKey, string locationName, string version)
        {
            string location = _toolbarDirectoriesProvider.GetApplicationVersionDirectory(appKey, locationName, version);
            // Only checks that the directory exists, so an empty version folder counts as
            // installed here even though GetInstalledPackages skips it.
            return _fileSystem.DirectoryExists(location);
        }

        /// <summary>
        /// Create instance of <see cref="InstalledPackages"/> for specific package's location
        /// </summary>
        /// <param name="appLocation">Package's location</param>
        /// <param name="locationDirectory">Full path to the specific package location</param>
        /// <returns>Installed packages collection</returns>
        private IEnumerable<IPackage> GetInstalledPackagesInternal(string appKey, string appLocation, string locationDirectory)
        {
            // Version folder names become the version strings, and the full path is passed in so
            // the factory does not derive it.
            return _fileSystem.GetDirectoryInfos(locationDirectory)
                .Select(directory => new {directory, directoryPath = directory.FullName})
                .Where(a => _fileSystem.GetFileInfos(a.directoryPath, true).Any())
                .Select(a => new {version = a.directory.Name, directoryPath = a.directoryPath})
                .Select(a => _packageFactory.Create(appKey, appLocation, a.version, a.directoryPath));
        }
    }
}
