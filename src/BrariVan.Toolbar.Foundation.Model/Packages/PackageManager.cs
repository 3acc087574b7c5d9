/*
 * Makes sure the requested package version is installed and, where required, verified before it is
 * returned for launch. Every public overload turns its input into an OnlinePackageInfo through the
 * factory and funnels into the overload that takes that info. That overload finds or installs the
 * package, verifies it, repairs it once by reinstalling, and if it is still broken asks the
 * OnPackageRepairFailed subscribers whether to go on. Subscribers vote by registering asynchronous
 * operations, and a single false vote cancels the launch.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Events;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;
using BrariVan.Toolbar.Foundation.Model.Packages.Verification;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.Packages
{
    internal class PackageManager : IPackageManager, IPackageRepairFailedEvent
    {
        private static readonly ILog Log = LogManager.GetLogger<PackageManager>();

        private readonly IOnlinePackageInstaller _onlinePackageInstaller;
        private readonly IPackageVerifier _packageVerifier;

        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IOnlinePackageInfoFactory _onlinePackageInfoFactory;
        private readonly ICommandLineArguments _commandLineArguments;

        public PackageManager(IOnlinePackageInstaller onlinePackageInstaller, IOnlinePackageInfoFactory onlinePackageInfoFactory, IPackageVerifier packageVerifier, IRunningApplicationRepository runningApplicationRepository, ICommandLineArguments commandLineArguments)
        {
            _onlinePackageInstaller = onlinePackageInstaller;
            _packageVerifier = packageVerifier;
            _runningApplicationRepository = runningApplicationRepository;
            _onlinePackageInfoFactory = onlinePackageInfoFactory;
            _commandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// The initializer subscribes a handler that registers an operation returning true. The
        /// event is therefore never null, and with no other subscribers a repair failure lets the
        /// launch proceed.
        /// </summary>
        public event Action<PackageIdentifier, RegisterAsyncOperation<bool>> OnPackageRepairFailed = (identifier, operation) => operation(() => Task.FromResult(true));

        public async Task<IPackage> InstallOrUpdatePackage(IPackagedAppLaunchMessage launchMessage, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken)
        {
            var packageInfo = _onlinePackageInfoFactory.Create(launchMessage);
            Log.DebugFormat("Successfully retrieved version information: {0}", packageInfo);

            return await InstallOrUpdatePackage(packageInfo, progressMediator, cancellationToken);
        }

        public async Task<IPackage> InstallOrUpdatePackage(string appKey, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken)
        {
            var packageInfo = _onlinePackageInfoFactory.Create(appKey);

            return await InstallOrUpdatePackage(packageInfo, progressMediator, cancellationToken);
        }

        public async Task<IPackage> InstallOrUpdatePackage(string appKey, IPackageLocation packageLocation, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken)
        {
            var packageInfo = _onlinePackageInfoFactory.Create(appKey, packageLocation);

            return await InstallOrUpdatePackage(packageInfo, progressMediator, cancellationToken);
        }

        public async Task<IPackage> InstallOrUpdatePackage(PackageIdentifier packageIdentifier, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken)
        {
            var packageInfo = _onlinePackageInfoFactory.Create(packageIdentifier);

            return await InstallOrUpdatePackage(packageInfo, progressMediator, cancellationToken);
        }

        public async Task<IPackage> InstallOrUpdatePackage(
            IPackagedApp packagedApp,
            IPackageLocation packageLocation,
            IProgress<IProgressStatus> progressMediator,
            CancellationToken cancellationToken)
        {
            var packageInfo = _onlinePackageInfoFactory.Create(packagedApp, packageLocation);

            return await InstallOrUpdatePackage(packageInfo, progressMediator, cancellationToken);
        }

        public async Task<IPackage> InstallOrUpdatePackage(OnlinePackageInfo packageInfo, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken)
        {
            // Tracks whether this call already installed the package, so the repair step below
            // does not install it a second time.
            var recentlyIntalled = false;
            var package = await _onlinePackageInstaller.FindInstalled(packageInfo.PackageIdentifier, progressMediator, cancellationToken);

            if (package == null)
            {
                package = await _onlinePackageInstaller
                    .InstallOrUpdate(packageInfo, progressMediator, cancellationToken)
                    .ConfigureAwait(false);
                recentlyIntalled = true;
            }

            // Verification is skipped when the package info does not require it, when it is
            // disabled on the command line, or when an instance with the same version and location
            // is running. A running instance therefore never has its package reinstalled by this
            // method.
            if (!packageInfo.IsChecksumVerificationNecessary
                || IsVerificationDisabled()
                || IsApplicationRunning(packageInfo.PackageIdentifier))
            {
                return package;
            }

            var verificationResult = await _packageVerifier
                .VerifyPackage(packageInfo.PackageIdentifier, package.InstallationDirectory, progressMediator)
                .ConfigureAwait(false);

            // A VerificationFailed error is accepted like success; only the other error types lead
            // to repair.
            if (verificationResult.Success
                || verificationResult.ErrorType == VarificationError.VerificationFailed)
            {
                return package;
            }

            // A package that was found already installed gets one reinstall and one
            // re-verification; a package installed by this call is not reinstalled, and its first
            // result is checked again below.
            if (!recentlyIntalled)
            {
                package = await _onlinePackageInstaller
                    .InstallOrUpdate(packageInfo, progressMediator, cancellationToken)
                    .ConfigureAwait(false);

                verificationResult = await _packageVerifier
                    .VerifyPackage(packageInfo.PackageIdentifier, package.InstallationDirectory, progressMediator)
                    .ConfigureAwait(false);
            }

            if (verificationResult.Success
                || verificationResult.ErrorType == VarificationError.VerificationFailed)
            {
                return package;
            }

            // Still broken after repair: the launch goes ahead with the broken package unless some
            // subscriber's operation returns false, in which case AppLaunchCancelledException is
            // thrown.
            if (!await RaiseRepairFailedEvent(packageInfo.PackageIdentifier))
            {
                throw new AppLaunchCancelledException("User choose not to run broken application, launch declined");
            }

            return package;
        }

        /// <summary>
        /// Each subscriber is invoked synchronously and receives a callback that starts its
        /// operation at once and collects the task, so an operation only counts if it is registered
        /// during the handler call. Example: with the default handler plus one that registers an
        /// operation returning false, the results are [true, false] and the method returns false. A
        /// faulted task makes Task.WhenAll throw, and a subscriber that registers nothing casts no
        /// vote.
        /// </summary>
        private async Task<bool> RaiseRepairFailedEvent(PackageIdentifier packageIdentifier)
        {
            var handlersList = new System.Collections.Generic.List<Task<bool>>();

            OnPackageRepairFailed.Invoke(packageIdentifier, (handlerTask) =>
            {
                handlersList.Add(handlerTask());
            });

            await Task.WhenAll(handlersList.ToArray());

            // all handlers should return true
            return handlersList.All(task => task.Result);
        }

        private bool IsVerificationDisabled() => _commandLineArguments.DisablePackageVerification;

        /// <summary>
        /// Returns false when the repository holds no state for the app. Otherwise it matches any
        /// instance whose launch message has the identifier's version and location name, compared
        /// exactly.
        /// </summary>
        private bool IsApplicationRunning(PackageIdentifier identifier)
        {
            if (!_runningApplicationRepository.TryGetApplicationRunningState(identifier.AppKey, out var runningApplicationState))
            {
                return false;
            }

            return runningApplicationState.Instances.Any(application =>
                application.LaunchMessage.AppVersion == identifier.Version &&
                application.LaunchMessage.LocationName == identifier.LocationName);
        }
    }
}
