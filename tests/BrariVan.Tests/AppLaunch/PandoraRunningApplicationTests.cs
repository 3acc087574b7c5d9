/*
 * Checks that the out-of-process running application factory wraps a process as
 * PandoraRunningApplication for app key "Pandora" and as a plain OutProcRunningApplication
 * otherwise. Both test clients join one Plexus broker through a shared working directory: one
 * client stands in for the toolbar, and in one test a second provides Pandora's bring-to-front
 * method. A fake process counts reads of its main window handle, and that count shows when the
 * fallback to the process's own window was taken. Every connected client is kept so that Dispose
 * can close it once the test ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Processes;
using IToolbarClient = Generated.BrariVan.IToolbarClient;
using ToolbarClient = Generated.BrariVan.ToolbarClient;
using Generated.BrariVan.Pandora;
using Google.Protobuf.WellKnownTypes;
using Plexus.Interop;
using Xunit;

namespace BrariVan.Tests.AppLaunch
{
    // The running application that the launch runners get for a started process: Pandora's asks
    // its main window to the front through the Plexus service a running Pandora provides (here a
    // client of the in-process broker), and falls back to its own window when none is online.
    public class PandoraRunningApplicationTests : IDisposable
    {
        /// <summary>
        /// A fresh directory for each test instance keeps the clients of different tests apart.
        /// </summary>
        private readonly string _brokerDir = Path.Combine(Path.GetTempPath(), "pandora-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled as clients connect and emptied of connections by Dispose.
        /// </summary>
        private readonly List<IClient> _clients = new List<IClient>();
        /// <summary>
        /// Both launches in a test share this process, so its lookup count adds up across them.
        /// </summary>
        private readonly Window _process = new Window();

        public void Dispose()
        {
            foreach (var client in _clients) client.Dispose();
        }

        private async Task<ToolbarSide> ConnectToolbar()
        {
            // The toolbar's application id is what the provider sees as the consumer of the call.
            var toolbar = new ToolbarSide(new ClientOptionsBuilder().WithApplicationId("brarivan.Toolbar").WithDefaultConfiguration().WithBrokerWorkingDir(_brokerDir).Build());
            await toolbar.ConnectAsync();
            _clients.Add(toolbar);
            return toolbar;
        }

        /// <summary>
        /// The factory gets a client provider that always returns this client, which may be null.
        /// </summary>
        private IRunningApplication Launched(string appKey, IToolbarClient toolbar) =>
            new OutProcRunningApplicationFactory(new Toolbar(toolbar)).Create(_process, CreateMessage(appKey));

        [Fact]
        public async Task Pandora_is_brought_to_front_by_the_pandora_that_provides_the_service()
        {
            // Completed by the first call that reaches the provided method; TrySetResult keeps any
            // later call from throwing.
            var calls = new TaskCompletionSource<MethodCallContext>();
            var pandora = new ClientBase(new ClientOptionsBuilder().WithApplicationId("brarivan.Pandora").WithDefaultConfiguration().WithBrokerWorkingDir(_brokerDir)
                .WithProvidedService(PandoraService.Id, s => s.WithUnaryMethod<Empty, Empty>(PandoraService.BringToFrontMethodId, (request, context) =>
                {
                    calls.TrySetResult(context);
                    return Task.FromResult(new Empty());
                }))
                .Build());
            await pandora.ConnectAsync();
            _clients.Add(pandora);
            // The toolbar connects after Pandora is online, so the service is already provided
            // when the call is made.
            var toolbar = await ConnectToolbar();

            var running = Launched("Pandora", toolbar);
            // BringToFront returns nothing and the call goes out in the background, so the test
            // waits for it below.
            running.BringToFront();

            Assert.IsType<PandoraRunningApplication>(running);
            // Passes only if the call arrives within 5000 ms.
            Assert.Same(calls.Task, await Task.WhenAny(calls.Task, Task.Delay(5000)));
            Assert.Equal("brarivan.Toolbar", calls.Task.Result.ConsumerApplicationId);
            // With the call made through Plexus, the process window is never read.
            Assert.Equal(0, _process.WindowLookups);
        }

        [Fact]
        public async Task Without_an_online_pandora_its_own_window_is_used_and_other_apps_never_ask_plexus()
        {
            var toolbar = await ConnectToolbar();

            Launched("Pandora", toolbar).BringToFront();
            // The fallback also happens in the background, so this polls for up to 50 × 100 ms,
            // five seconds.
            for (var i = 0; i < 50 && _process.WindowLookups == 0; i++) await Task.Delay(100);
            Assert.Equal(1, _process.WindowLookups);

            // A null client is enough here: the assertions below show that a plain app uses no
            // client.
            var other = Launched("Notes", null);
            Assert.IsType<OutProcRunningApplication>(other);
            other.BringToFront();
            // The count rises at once, which shows that the plain app reads its window directly.
            Assert.Equal(2, _process.WindowLookups);
        }

        private static ILaunchMessage CreateMessage(string appKey)
        {
            // The fewest details an ExeApp needs, with one default location.
            var details = new AppDetails
            {
                AppId = 7,
                AppType = AppType.Exe,
                AppKey = appKey,
                Name = appKey,
                DisplayName = appKey,
                AllowLaunch = true,
                DefaultLocationName = "Default",
                Locations = new[] { new AppLocation("Default", "/opt/app/app.exe", 0) },
                PackageLocations = new PackageLocation[0],
                Attributes = new List<AppAttribute>(),
            };
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            var app = new ExeApp(details, new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly));
            return new ExeAppLaunchMessageFactory().Create(app, new LaunchParameters(LaunchReferrer.MyApps));
        }

        // The toolbar's own Plexus client as IToolbarClient: its service proxies are not used here.
        private sealed class ToolbarSide : ClientBase, IToolbarClient
        {
            public ToolbarSide(ClientOptions options) : base(options) { }
            public ToolbarClient.IPandoraServiceProxy PandoraService => null;
            public ToolbarClient.IAppLifecycleServiceProxy AppLifecycleService => null;
            public ToolbarClient.IAppMetadataServiceProxy AppMetadataService => null;
            public ToolbarClient.IContextLinkageServiceProxy ContextLinkageService => null;
            public ToolbarClient.IAppRegistrationServiceProxy AppRegistrationService => null;
            public ToolbarClient.IAlertsDisplayServiceProxy AlertsDisplayService => null;
            public ToolbarClient.IGracefulShutdownServiceProxy GracefulShutdownService => null;
            public ToolbarClient.IAutobahnHelpServiceProxy AutobahnHelpService => null;
        }

        /// <summary>
        /// Hands back the same client on every request.
        /// </summary>
        private sealed class Toolbar : IToolbarClientProvider
        {
            private readonly IToolbarClient _client;
            public Toolbar(IToolbarClient client) => _client = client;
            public Task<IToolbarClient> GetToolbarClient() => Task.FromResult(_client);
        }

        // A running process with no main window yet: a window lookup is all that bringing it to
        // front does.
        private sealed class Window : IProcess
        {
            private int _windowLookups;
            /// <summary>
            /// Read through Volatile because the background lookups can run on another thread.
            /// </summary>
            public int WindowLookups => Volatile.Read(ref _windowLookups);
            public event EventHandler Exited { add { } remove { } }
            public IntPtr Handle => IntPtr.Zero;
            public ProcessThreadCollection Threads => null;
            /// <summary>
            /// Each read counts as one lookup and always reports no window.
            /// </summary>
            public IntPtr MainWindowHandle { get { Interlocked.Increment(ref _windowLookups); return IntPtr.Zero; } }
            public bool HasExited => false;
            public int ExitCode => 0;
            public int Id => 42;
            public string ProcessName => "app";
            public string ExecutablePath => "/opt/app/app.exe";
            public void Kill() { }
            public bool WaitForInputIdle(int timeoutMs) => true;
            /// <summary>
            /// Never completes: the process never exits.
            /// </summary>
            public Task<int> WaitForExit() => new TaskCompletionSource<int>().Task;
            public void Dispose() { }
        }
    }
}
