using System;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Knows the Electron host's package versions from the apps catalogue and turns the version alias
    /// an app names into the version it stands for. An alias no package carries is kept as given.
    /// </summary>
    [ManualRegistration]
    internal sealed class ElectronEngineVersionProvider : IElectronEngineVersionProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<ElectronEngineVersionProvider>();

        private volatile IPackageLocation[] _versions = new IPackageLocation[0];

        public void SetAvailableVersions(IPackageLocation[] getPackageLocations)
        {
            _versions = (getPackageLocations ?? new IPackageLocation[0])
                .SelectMany(x => new[] { x }.Concat(x.Versions ?? new IPackageLocation[0]))
                .ToArray();
        }

        public string ClarifyVersion(string originalAlias)
        {
            var version = _versions.FirstOrDefault(x => x.Aliases != null && x.Aliases.Contains(originalAlias, StringComparer.OrdinalIgnoreCase));
            if (version != null)
            {
                return version.PackageVersion;
            }

            Log.DebugFormat("No Electron host version has the alias {0}, it is used as the version", originalAlias);
            return originalAlias;
        }
    }
}
