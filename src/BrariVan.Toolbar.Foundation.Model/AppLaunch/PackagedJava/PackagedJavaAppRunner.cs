/*
 * Runs a packaged Java app in steps that feed each other: the package manager installs or updates
 * the package and returns its installation directory, the runtime cache returns the Java runtime
 * of the requested version, the JNLP file in that directory lists the JARs, and the runtime
 * launches the app from them. Progress is reported before each step, and the performance monitor
 * records the first two. The launched process is wrapped for the caller. A process that exits
 * while launching comes back as a closed instance, not as an error.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava
{
    /// <summary>
    /// Launches a Java app shipped as a package: installs or updates the package, reads the JNLP
    /// the package names as its executable and starts it on the app's Java runtime with the JARs
    /// from the package folder.
    /// </summary>
    internal sealed class PackagedJavaAppRunner : IPackagedJavaAppRunner
    {
        private static readonly ILog Log = LogManager.GetLogger<PackagedJavaAppRunner>();

        private readonly IPackageManager _packageManager;
        private readonly IJavaRuntimeCache _javaRuntimeCache;
        private readonly IJnlpDeserializer _jnlpDeserializer;
        private readonly IFileSystem _fileSystem;
        private readonly IOutProcRunningApplicationFactory _runningApplicationFactory;

        public PackagedJavaAppRunner(
            IPackageManager packageManager,
            IJavaRuntimeCache javaRuntimeCache,
            IJnlpDeserializer jnlpDeserializer,
            IFileSystem fileSystem,
            IOutProcRunningApplicationFactory runningApplicationFactory)
        {
            _packageManager = packageManager;
            _javaRuntimeCache = javaRuntimeCache;
            _jnlpDeserializer = jnlpDeserializer;
            _fileSystem = fileSystem;
            _runningApplicationFactory = runningApplicationFactory;
        }

        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            // This is a hard cast, so a message of any other type throws InvalidCastException
            // here, before anything is installed.
            var javaLaunchMessage = (IPackagedJavaAppLaunchMessage)launchMessage;
            var details = javaLaunchMessage.GetLaunchDetails();
            Log.InfoFormat("Launching packaged Java application {0}, package version {1}, runtime {2}", launchMessage.AppKey, details.PackageVersion, javaLaunchMessage.JavaAppDetails.RuntimeVersion);

            progress.Report(ProgressStatus.CheckingForUpdate);
            var package = await _packageManager.InstallOrUpdatePackage(javaLaunchMessage, progress, cancellationToken).ConfigureAwait(false);
            perfMonitor.RecordStep("Check for app update and download if required", StepReference.MethodCall);

            progress.Report(ProgressStatus.CheckingForRuntimeUpdate);
            var runtime = await _javaRuntimeCache.GetOrCreateAsync(javaLaunchMessage.JavaAppDetails.RuntimeVersion, progress, cancellationToken, javaLaunchMessage.JavaAppDetails.RuntimePath).ConfigureAwait(false);
            perfMonitor.RecordStep("Check for Java runtime update and download if required");

            // The executable name is a file name relative to the installation directory, so the
            // package must be installed first; this reads whatever the install or update left
            // there.
            var jnlpDto = _jnlpDeserializer.Deserialize(_fileSystem.ReadAllText(Path.Combine(package.InstallationDirectory, details.ExecutableName)));
            // Only JAR resources are kept, as their Href values in JNLP order; resources of other
            // types are dropped.
            var jars = jnlpDto.Resources.OfType<IJarResourceDto>().Select(jar => jar.Href).ToArray();
            var javaPackage = new JavaPackage(jnlpDto, jars, package.InstallationDirectory);

            // Parameters from a direct link replace the package's custom parameters entirely
            // rather than adding to them. The package's parameters apply only when the direct link
            // parameters are null.
            var customParameters = launchMessage.DirectLinkAppParams ?? details.PackageCustomParameters;
            // Checked again after the install, runtime and JNLP work, so a cancelled launch stops
            // before any process is started.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                progress.Report(ProgressStatus.LoadingApplication);
                var process = await runtime.LaunchApp(launchMessage.AppKey, javaPackage, launchMessage.Parameters, launchMessage.EnvironmentVariables,
                    launchMessage.StartupToken, progress, cancellationToken, perfMonitor, customParameters: customParameters).ConfigureAwait(false);
                return _runningApplicationFactory.Create(process, launchMessage);
            }
            catch (ProcessClosedWhileLaunchingException e)
            {
                return new ClosedApplicationInstance(e.ExitCode, launchMessage);
            }
        }
    }
}
