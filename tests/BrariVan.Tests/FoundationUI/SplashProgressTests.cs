using BrariVan.Tests.Lite;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    // The splash's mediator as ProgressMediatorFactory builds it (the type's planned steps, the
    // step texts ToolbarUIFoundationAutofacModule registers): a step that startup or a launch
    // reports is a step of its plan, so it moves the bar and sets the status text.
    public class SplashProgressTests
    {
        [Fact]
        public void A_reported_startup_step_and_a_reported_launch_step_move_the_bar_and_set_the_status()
        {
            var startup = new LiteStartupWorkflowTests.Progress();
            Mediator(startup, ProgressType.ToolbarStartup).Report(ProgressStatus.DownloadProgress(50));
            Assert.Equal(16, startup.ProgressPercentage);
            Assert.Equal("Downloading latest version (50%)...", startup.Status);

            var launch = new LiteStartupWorkflowTests.Progress();
            Mediator(launch, ProgressType.ElectronAppLaunch).Report(ProgressStatus.RunetimeDownloadProgress(50));
            Assert.Equal(30, launch.ProgressPercentage);
            Assert.Equal("Downloading runtime (50%)...", launch.Status);
        }

        private static ProgressMediator Mediator(ISplashScreenProgressViewModel splash, ProgressType progressType)
        {
            return new ProgressMediator(splash, new ProgressStatusConverter(new ProgressStepConverter()), new PlannedStepsFactory().Create(progressType));
        }
    }
}
