/*
 * Obtains a Java runtime of a given version by asking the package manager to install or update the
 * package named tb_java_runtime, then wrapping the resulting package through the runtime factory.
 * The package manager, package-info factory and runtime factory are all resolved through delegates
 * on each call rather than held as instances. A null package from the manager is turned into an
 * ApplicationException naming the version.
 */
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    internal class JavaRuntimeCache : IJavaRuntimeCache
    {
        private static readonly ILog Log = LogManager.GetLogger<JavaRuntimeCache>();
        private readonly Func<IJavaRuntimeFactory> _javaRuntimeFactoryProvider;
        private readonly Func<IOnlinePackageInfoFactory> _onlinePackageInfoFactoryProvider;
        private readonly Func<IPackageManager> _packageManagerFactory;

        public JavaRuntimeCache(Func<IPackageManager> packageManagerFactory, Func<IOnlinePackageInfoFactory> onlinePackageInfoFactoryProvider, Func<IJavaRuntimeFactory> javaRuntimeFactoryProvider)
        {
            this._onlinePackageInfoFactoryProvider = onlinePackageInfoFactoryProvider;
            this._packageManagerFactory = packageManagerFactory;
            this._javaRuntimeFactoryProvider = javaRuntimeFactoryProvider;
        }

        public async Task<IJavaRuntime> GetOrCreateAsync(string runtimeVersion, IProgress<IProgressStatus> progressStatus, CancellationToken cancellationToken, string runtimePath = null)
        {
            Log.InfoFormat("Requesting JRE '{0}'", new object[] { runtimeVersion });

            // runtimePath is optional and passed through unchanged, null when the caller omits it.
            var packageInfo = this._onlinePackageInfoFactoryProvider().Create("tb_java_runtime", runtimeVersion, runtimePath);

            // Adapts the caller's status progress into the form the package manager reports.
            var subtaskProgress = new RuntimeInstallationProgress(progressStatus);
            var package = await this._packageManagerFactory().InstallOrUpdatePackage(packageInfo, subtaskProgress, cancellationToken);
            if (package != null)
            {
                return this._javaRuntimeFactoryProvider().Create(package);
            }
            else
            {
                throw new ApplicationException("Failed to download JRE " + runtimeVersion);
            }
        }
    }
}
