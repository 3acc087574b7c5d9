/*
 * Drives toolbar links through UriActionExecutionService with fakes for every service it can
 * reach. Each link is parsed into an operation and its query parameters, and then either one
 * downstream call is made or the error path runs. Execute sets the fakes' answers, builds the
 * service and runs the link. The tests then look at which fakes were called and with what
 * arguments. Any request for the user message service throws UserMessageAsked, so a test sees the
 * error path as that exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;
using BrariVan.Toolbar.UI.Services.UriHandling;
using Xunit;

namespace BrariVan.Tests.Toolbar
{
    // Links of the toolbar's URI scheme: the operation is the link's path, its query carries the
    // parameters; a bad link is reported to the user and to analytics instead of failing.
    public class UriActionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these fakes start empty in every test and
        /// never see another test's calls.
        /// </summary>
        private readonly ToolbarUpdaterTests.Fake<ILaunchService> _launch = new ToolbarUpdaterTests.Fake<ILaunchService>();
        private readonly ToolbarUpdaterTests.Fake<IAcceptSharedLayoutDialogService> _sharing = new ToolbarUpdaterTests.Fake<IAcceptSharedLayoutDialogService>();
        private readonly ToolbarUpdaterTests.Fake<IAutopushAnalyticServiceClient> _analytics = new ToolbarUpdaterTests.Fake<IAutopushAnalyticServiceClient>();
        private readonly ToolbarUpdaterTests.Fake<IGenericPlexusClientFactory> _plexus = new ToolbarUpdaterTests.Fake<IGenericPlexusClientFactory>();

        private Task Execute(string uri)
        {
            // A null exception stands for a launch that worked, and CloseWindow gives the dialog
            // an answer. The link under test is therefore the only thing that can make a run fail.
            _launch.Returns("LaunchAppWithErrorHandling", Task.FromResult<Exception>(null));
            _sharing.Returns("ShowDialog", Task.FromResult(AcceptSharedLayoutDialogAction.CloseWindow));
            var service = new UriActionExecutionService(() => _launch.Object,
                () => new ToolbarUpdaterTests.Fake<IMyAppsServiceClient>().Object,
                () => new ToolbarUpdaterTests.Fake<IAppsSyncService>().Object,
                () => throw new UserMessageAsked(), () => _sharing.Object, () => _analytics.Object, _plexus.Object);
            return service.ExecuteUriActionAndHandleErrors(uri);
        }

        [Fact]
        public async Task A_launch_link_launches_its_app_with_the_link_parameters()
        {
            // The appParams value arrives percent-encoded, and the launch should receive it
            // decoded: "ccy%3DEUR" becomes "ccy=EUR".
            await Execute("lanritia:launchApp?appKey=FXPRICER&appParams=ccy%3DEUR");

            var call = _launch.Args("LaunchAppWithErrorHandling").Single();
            Assert.Equal("FXPRICER", call[0]);
            var parameters = (LaunchParameters)call[1];
            Assert.Equal(LaunchReferrer.UriHandler, parameters.Referrer);
            Assert.Equal("ccy=EUR", parameters.DirectLinkParameters);
        }

        [Fact]
        public async Task A_share_link_opens_the_accept_dialog_for_its_layout()
        {
            await Execute("lanritia:shareLayout?layoutId=abc");

            Assert.Equal("abc", _sharing.Args("ShowDialog").Single()[0]);
        }

        /// <summary>
        /// The four cases are a launch with no appKey, a share with no layoutId, an operation the
        /// service doesn't know, and a plexus link whose payload is not valid JSON.
        /// </summary>
        [Theory]
        [InlineData("lanritia:launchApp?appParams=x")]
        [InlineData("lanritia:shareLayout")]
        [InlineData("lanritia:unknownThing?appKey=A")]
        [InlineData("lanritia:plexus?consumerAppId=a&serviceId=s&methodId=m&payload=%7Bnot-json")]
        public async Task A_bad_link_is_reported_and_nothing_runs(string uri)
        {
            // The user message service names WPF types, which Mono can't load: asking for it is
            // what the test sees.
            await Assert.ThrowsAsync<UserMessageAsked>(() => Execute(uri));

            // Exactly one analytics event is expected for each bad link, so the error is reported
            // once and not again on the way out.
            Assert.Single(_analytics.Args("EnqueueEventPublish"));
            Assert.Empty(_launch.Args("LaunchAppWithErrorHandling"));
            Assert.Empty(_sharing.Args("ShowDialog"));
            Assert.Empty(_plexus.Args("CreateClient"));
        }

        /// <summary>
        /// This exception is private to the tests, so the assertion can only be satisfied by the
        /// throwing user message factory above.
        /// </summary>
        private sealed class UserMessageAsked : Exception
        {
        }
    }
}
