/*
 * A launch pipeline step that starts or reuses the desktop shell bundle behind a desktop shell app
 * launch message before the launch goes on. It relays bundle progress to the splash screen
 * tracker, renaming the terms-and-conditions and authentication steps so they read as bundle
 * checks. The running application that comes back is not used; the step only waits for the bundle
 * to be available and then reports success.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Progress;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Implementation of <see cref="IDesktopShellLaunchBundleStep"/>
    /// </summary>
    internal sealed class
        DesktopShellLaunchBundleStep : IDesktopShellLaunchBundleStep
    {
        private readonly IDesktopShellBundleRepository _desktopShellBundleLauncher;

        public DesktopShellLaunchBundleStep(IDesktopShellBundleRepository desktopShellBundleLauncher)
        {
            _desktopShellBundleLauncher = desktopShellBundleLauncher;
        }

        public async Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState,
            ISplashScreenProgressTracker progressTracker,
            CancellationToken cancellationToken)
        {
            // The direct cast throws `InvalidCastException` for any message that is not a desktop
            // shell app launch message.
            var desktopShellAppLaunchMessage = (IDesktopShellAppLaunchMessage)launchMessage;

            // The repository's `GetOrStartInstance` reads `LaunchState` to find the bundle
            // instance, so a missing state is rejected here with a clearer error.
            if (desktopShellAppLaunchMessage.LaunchState == null)
                throw new System.InvalidOperationException(
                    "Launch state is not assigned to desktop shell app launch message");

            // Each bundle progress report is converted and then forwarded to the splash screen
            // tracker.
            var bundleLaunchProgress = new InlineProgress<IProgressStatus>(value =>
            {
                progressTracker.Report(ConvertAppProgressToBundleProgress(value));
            });

            // Waits until the bundle is running or found already running. A failure or
            // cancellation propagates out of the step.
            await _desktopShellBundleLauncher.GetOrStartInstance(desktopShellAppLaunchMessage,
                    bundleLaunchProgress, cancellationToken)
                .ConfigureAwait(false);

            return StepResult.Successful();
        }

        /// <summary>
        /// Example: a status whose `CurrentStep` is `TermsConditions` becomes
        /// `CheckingBundleTermConditions`, `Authenticate` becomes `CheckingBundleAuthentication`,
        /// and any other status is returned unchanged.
        /// </summary>
        private static IProgressStatus ConvertAppProgressToBundleProgress(IProgressStatus value)
        {
            //Converts app specific progress events into bundle specific ones
            switch (value.CurrentStep)
            {
                case ProgressStep.TermsConditions:
                    value = Model.ProgressStatus.CheckingBundleTermConditions;
                    break;
                case ProgressStep.Authenticate:
                    value = Model.ProgressStatus.CheckingBundleAuthentication;
                    break;
            }

            return value;
        }
    }
}
