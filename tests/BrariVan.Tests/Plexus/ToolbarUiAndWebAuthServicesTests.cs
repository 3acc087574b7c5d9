/*
 * Tests two services of the toolbar Plexus client by calling their implementations directly, with
 * a call context built by reflection. ToolbarUiFeedbackServiceImpl forwards log sending and the
 * restart dialog to IToolbarUIFeedbackService and converts between the protobuf corner positions
 * and Rectangle. WebAppAuthenticationServiceImpl asks IWebAppAuthenticationServiceClient for an
 * authenticated URI and tells it whether to use CIDP. Each test sets up its own Fakes, so the
 * tests share no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Generated.BrariVan;
using global::Plexus.Interop;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    /// <summary>
    /// The UI feedback service's log sending and restart dialog position, and the web app authentication
    /// service's choice of identity provider, as the toolbar's Plexus client hands them requests.
    /// </summary>
    public class ToolbarUiAndWebAuthServicesTests
    {
        // The broker makes the call context; its constructor is the Plexus stand-in's own.
        private static MethodCallContext Context() => (MethodCallContext)Activator.CreateInstance(typeof(MethodCallContext),
            BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { "brarivan.WebApp", global::Plexus.UniqueId.Generate(), global::Plexus.UniqueId.Generate(), CancellationToken.None }, null);

        /// <summary>
        /// The Fake's handler reads the captured variable left on every call, so the first call
        /// sees null and the second sees the archive path. A null path is expected to give
        /// IsSuccess. A path means the logs were left behind, and it is returned as
        /// PathToFailedToSendLogArchive.
        /// </summary>
        [Fact]
        public async Task LogsSentWithoutUiAnswerSuccessOrThePathOfTheArchiveLeftBehind()
        {
            string left = null;
            var ui = new ToolbarUpdaterTests.Fake<IToolbarUIFeedbackService>().On("SendLogsWithoutUi", _ => Task.FromResult(left));
            var service = new ToolbarUiFeedbackServiceImpl(ui.Object, new ToolbarUpdaterTests.Fake<ICogMenuOperationAvailabilityStatusProvider>().Object);

            var sent = await service.SendLogsWithoutUi(new SendLogsRequest(), Context());
            left = @"C:\logs\toolbar-logs.zip";
            var notSent = await service.SendLogsWithoutUi(new SendLogsRequest(), Context());

            Assert.Equal(SendLogsWithoutUiResponse.ResultOneofCase.IsSuccess, sent.ResultCase);
            Assert.Equal(SendLogsWithoutUiResponse.ResultOneofCase.PathToFailedToSendLogArchive, notSent.ResultCase);
            Assert.Equal(left, notSent.PathToFailedToSendLogArchive);
        }

        [Fact]
        public async Task TheRestartDialogGetsTheInitiatorsRectanglesAndItsNewPositionIsSentAsCorners()
        {
            var asked = new List<object[]>();
            // Keeps each call's arguments and answers with the dialog's new bounds: a Rectangle at
            // (300, 400) sized 250 by 120.
            var ui = new ToolbarUpdaterTests.Fake<IToolbarUIFeedbackService>()
                .On("ShowToolbarRestartStateDialog", args => { asked.Add(args); return Task.FromResult(new Rectangle(300, 400, 250, 120)); });
            var service = new ToolbarUiFeedbackServiceImpl(ui.Object, new ToolbarUpdaterTests.Fake<ICogMenuOperationAvailabilityStatusProvider>().Object);
            // Builds a protobuf position from its four edges, top-left corner first, then
            // bottom-right.
            ScreenRectanglePosition Corners(int left, int top, int right, int bottom) => new ScreenRectanglePosition
            {
                TopLeftCorner = new ScreenPointPosition { X = left, Y = top },
                BottomRightCorner = new ScreenPointPosition { X = right, Y = bottom },
            };

            var response = await service.ShowToolbarRestartStateDialog(new ShowToolbarRestartStateDialogRequest
            {
                InitiatorControlPosition = Corners(10, 20, 110, 70),
                InitiatorWindowPosition = Corners(0, 0, 800, 600),
            }, Context());

            // Corners become a Rectangle whose width is right minus left and whose height is
            // bottom minus top, so (10, 20)-(110, 70) gives 100 by 50 at (10, 20). The control
            // rectangle is the first argument and the window rectangle the second.
            Assert.Equal(new Rectangle(10, 20, 100, 50), asked[0][0]);
            Assert.Equal(new Rectangle(0, 0, 800, 600), asked[0][1]);
            // The way back adds size to location: 300 + 250 = 550 and 400 + 120 = 520.
            Assert.Equal(Corners(300, 400, 550, 520), response.DialogNewPosition);
        }

        [Fact]
        public async Task TheAppsCidpFlagPicksTheIdentityProviderAndAnUnknownAppFallsBackToTheSessions()
        {
            var useCidp = new List<object>();
            // Records the fourth argument, the CIDP choice, and builds a URI from the second
            // argument; the assertion on the cidp response shows that argument is the app key.
            var client = new ToolbarUpdaterTests.Fake<IWebAppAuthenticationServiceClient>()
                .On("GetAuthenticatedUriAsync", args => { useCidp.Add(args[3]); return Task.FromResult("https://app.example.com/?token=" + args[1]); });
            var cidpApp = new ToolbarUpdaterTests.Fake<IToolbarApp>().Returns("CidpSupported", true).Object;
            var webSsoApp = new ToolbarUpdaterTests.Fake<IToolbarApp>().Returns("CidpSupported", false).Object;
            // GetApp gives a CIDP app for cidp and a WebSSO app for websso, throws for broken, and
            // returns null for any other key.
            var apps = new ToolbarUpdaterTests.Fake<IAppsCache>().On("GetApp", args => (string)args[0] == "cidp" ? cidpApp
                : (string)args[0] == "websso" ? webSsoApp
                : (string)args[0] == "broken" ? throw new InvalidOperationException("cache not loaded") : null);
            // The session's identity provider is CIDP; this is what decides when the app cannot be
            // found.
            var session = new ToolbarUpdaterTests.Fake<ISession>().Returns("IdentityProvider", (IdentityProviderType?)IdentityProviderType.CIDP).Object;
            var context = new ToolbarUpdaterTests.Fake<IToolbarContext>().Returns("Session", session).Object;
            var service = new WebAppAuthenticationServiceImpl(client.Object, apps.Object, context);

            var response = await service.GetAuthenticatedUri(new GetAuthenticatedUriRequest { AppKey = "cidp", AppUri = "https://app.example.com/" }, Context());
            await service.GetAuthenticatedUri(new GetAuthenticatedUriRequest { AppKey = "websso", AppUri = "https://app.example.com/" }, Context());
            await service.GetAuthenticatedUri(new GetAuthenticatedUriRequest { AppKey = "gone", AppUri = "https://app.example.com/" }, Context());
            await service.GetAuthenticatedUri(new GetAuthenticatedUriRequest { AppKey = "broken", AppUri = "https://app.example.com/" }, Context());
            await new WebAppAuthenticationServiceImpl(client.Object, apps.Object, new ToolbarUpdaterTests.Fake<IToolbarContext>().Object)
                .GetAuthenticatedUri(new GetAuthenticatedUriRequest { AppKey = "gone", AppUri = "https://app.example.com/" }, Context());

            Assert.Equal("https://app.example.com/?token=cidp", response.AuthenticatedUri);
            // In call order: cidp gives true from the app, and websso gives false from the app.
            // gone gives true from the session because the app is unknown, and broken gives true
            // from the session because the cache throws. gone, with a context whose Session was
            // not set up, gives false.
            Assert.Equal(new object[] { true, false, true, true, false }, useCidp);
        }
    }
}
