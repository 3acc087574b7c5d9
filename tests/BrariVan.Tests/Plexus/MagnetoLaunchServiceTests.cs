/*
 * Tests the relative app launch served by the window manager client over a real broker. An app
 * client calls RelativeLaunchApp. The service first asks the workspace to open a new area next to
 * the host window, and then asks the launcher to start the app in that area. The reply carries the
 * launcher's instance id and the broker instance id taken from the launched app's environment. The
 * fake workspace and launcher record their arguments, so the tests can check what each received
 * and whether the launch was reached at all.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus.MagnetoWindowManagerServices;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Provide;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using Generated.BrariVan;
using global::Plexus.Interop;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    public class MagnetoLaunchServiceTests : IDisposable
    {
        /// <summary>
        /// A fresh broker working directory per test instance keeps concurrent tests from sharing a
        /// broker.
        /// </summary>
        private readonly string _brokerDir = "plexus-test-" + Guid.NewGuid();
        private readonly ToolbarUpdaterTests.Fake<IWorkspaceServiceProvider> _workspace = new ToolbarUpdaterTests.Fake<IWorkspaceServiceProvider>();
        private readonly ToolbarUpdaterTests.Fake<IApplicationServiceProvider> _launcher = new ToolbarUpdaterTests.Fake<IApplicationServiceProvider>();
        /// <summary>
        /// This id goes to the launched app's environment as a string, and the test expects it back
        /// as Hi and Lo in the reply.
        /// </summary>
        private readonly global::Plexus.UniqueId _launchedId = global::Plexus.UniqueId.Generate();
        private IClient _windowManager;
        private IClient _app;

        public void Dispose()
        {
            _app?.Dispose();
            _windowManager?.Dispose();
        }

        /// <summary>
        /// The window manager, which hosts the service, connects first, and then the app connects
        /// to the same broker directory to call it.
        /// </summary>
        private async Task ConnectWindowManagerAndApp(UiKey[] readyAreas)
        {
            // The workspace reports these areas as ready, and an empty array makes the launch fail
            // before the launcher is called.
            _workspace.On("OpenNewArea", args => Task.FromResult(new WindowReadyDto { ReadyAreasKeys = readyAreas }));
            // The environment dictionary is the only place the service can learn the launched
            // app's broker instance id.
            _launcher.On("LaunchApplication", args => Task.FromResult(new ApplicationLaunchResponseDto("instance-1", true,
                new Dictionary<string, string> { { "PLEXUS_APP_INSTANCE_ID", _launchedId.ToString() } })));
            // Whatever caller asks, the instance repository maps it to "caller-app", which the
            // launch request then carries as its referrer.
            var impl = new MagnetoLaunchServiceImpl(() => _launcher.Object, () => _workspace.Object,
                () => new ToolbarUpdaterTests.Fake<IAppsCache>().Object,
                () => new ToolbarUpdaterTests.Fake<IInteropAppLaunchedEventListener>().Object,
                () => new ToolbarUpdaterTests.Fake<IInteropAppInstancesRepository>().Returns("GetAppKeyForPlexusInteropId", "caller-app").Object);
            // The broker directory is configured on the window manager as well, so both clients
            // meet the same broker.
            _windowManager = new MagnetoWindowManagerClient(impl, options => options.WithBrokerWorkingDir(_brokerDir));
            await _windowManager.ConnectAsync();
            _app = new ClientBase(new ClientOptionsBuilder().WithApplicationId("brarivan.WebApp").WithDefaultConfiguration().WithBrokerWorkingDir(_brokerDir).Build());
            await _app.ConnectAsync();
        }

        /// <summary>
        /// An empty AppParameters string is sent, and the launch request is expected to carry null
        /// parameters in its place.
        /// </summary>
        private static RelativeLaunchAppRequest Request(RelativeLaunchTarget target, AppLaunchMode mode) => new RelativeLaunchAppRequest
        {
            Request = new LaunchAppRequest { AppKey = "CHARTS", AppLaunchMode = mode, AppParameters = "" },
            RelativeTo = "host-window",
            Target = target,
            KeepHostSize = true,
            RelativePercentage = 40
        };

        [Fact]
        public async Task AnAppLaunchesAnotherBelowItsWindowThroughTheWindowManagerClientIntoTheNewArea()
        {
            var area = UiKey.Create();
            await ConnectWindowManagerAndApp(new[] { area });

            var response = await _app.CallInvoker.Call(MagnetoLaunchService.DefaultDescriptor.RelativeLaunchAppMethod,
                Request(RelativeLaunchTarget.Bottom, AppLaunchMode.MultiInstance));

            // This holds the arguments of the first OpenNewArea call, in order: tab, host window
            // key, keep host size, percentage and target.
            var opened = _workspace.Args("OpenNewArea")[0];
            Assert.Equal("New Tab", ((TabDto)opened[0]).Title);
            Assert.Equal(UiKey.Create("host-window"), opened[1]);
            Assert.Equal(true, opened[2]);
            Assert.Equal(40, opened[3]);
            Assert.Equal(NewAreaTarget.Bottom, opened[4]);
            var launch = (ApplicationLaunchRequestDto)_launcher.Args("LaunchApplication")[0][0];
            Assert.Equal(ApplicationLaunchModeDto.MultiInstance, launch.Mode);
            // The app is placed into the area that the workspace reported as ready.
            Assert.Equal(area, launch.AreaId);
            Assert.Equal("caller-app", launch.ReferrerAppKey);
            Assert.Null(launch.ApplicationParameters);
            Assert.Equal("instance-1", response.AppInstanceId);
            Assert.True(response.IsNewAppInstanceLaunched);
            Assert.Equal(_launchedId.Hi, response.PlexusAppInstanceId.Hi);
            Assert.Equal(_launchedId.Lo, response.PlexusAppInstanceId.Lo);
        }

        [Fact]
        public async Task ARelativeLaunchFailsWithoutLaunchingWhenTheWorkspacePreparesNoArea()
        {
            // With no ready area the call fails and LaunchApplication is never called.
            await ConnectWindowManagerAndApp(new UiKey[0]);

            await Assert.ThrowsAnyAsync<Exception>(async () => await _app.CallInvoker.Call(MagnetoLaunchService.DefaultDescriptor.RelativeLaunchAppMethod,
                Request(RelativeLaunchTarget.Left, AppLaunchMode.Default)));

            Assert.Empty(_launcher.Args("LaunchApplication"));
        }

        [Fact]
        public async Task AnUnknownLaunchModeFailsTheCallAfterTheAreaIsOpened()
        {
            await ConnectWindowManagerAndApp(new[] { UiKey.Create() });

            // Launch mode 7 matches no named value, and the call fails only after the area has
            // already been opened.
            await Assert.ThrowsAnyAsync<Exception>(async () => await _app.CallInvoker.Call(MagnetoLaunchService.DefaultDescriptor.RelativeLaunchAppMethod,
                Request(RelativeLaunchTarget.Top, (AppLaunchMode)7)));

            // The fifth argument shows that the Top target reached the workspace before the mode
            // was rejected.
            Assert.Equal(NewAreaTarget.Top, _workspace.Args("OpenNewArea")[0][4]);
            Assert.Empty(_launcher.Args("LaunchApplication"));
        }
    }
}
