/*
 * Checks the Magneto web launch end to end with hand-made doubles. The real web launch message
 * factory picks the message type. The real runner drives the Magneto double, which is bundle
 * repository and entry point factory at once, and the Browsers double. The real callback reads
 * what the runner left in the shared details cache. xUnit builds a new instance per test, so each
 * test gets fresh _magneto, _browsers and _details, and the doubles record what they were handed
 * so that assertions can compare references. The Failure and Opening switches on the doubles steer
 * the runner into its error and late-browser paths.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Tests.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Progress;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client.Provide;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // A web app that names its Magneto bundle launches as the toolbar makes it: the web launch
    // message factory wraps it as a Magneto web message, the Magneto web runner starts the bundle
    // and the browser side by side and leaves the browser's details for the Magneto Web host,
    // which reads them through the toolbar's callback. The bundle process, the browser host and
    // the host's side of the entry point are the test's.
    public class MagnetoWebLaunchTests
    {
        /// <summary>
        /// Serves the runner as both bundle repository and entry point factory. BundleRequest and
        /// LaunchedEntryPoint hold the last values it saw.
        /// </summary>
        private readonly Magneto _magneto = new Magneto();
        private readonly Browsers _browsers = new Browsers();
        /// <summary>
        /// Shared between the runner from CreateRunner and the callbacks the tests build, so a
        /// callback reads exactly what the runner stored for an instance id.
        /// </summary>
        private readonly MagnetoWebAppDetailsCache _details = new MagnetoWebAppDetailsCache();

        [Fact]
        public async Task A_magneto_web_app_opens_in_its_bundle_and_the_host_reads_its_browser_through_the_toolbar_callback()
        {
            // A non-null bundle key makes the factory return the Magneto web kind of message; the
            // cast keeps it for the identity checks after the run.
            var message = CreateMessage(CreateWebApp("MagnetoWeb"));
            var magnetoMessage = Assert.IsAssignableFrom<IMagnetoWebAppLaunchMessage>(message);

            // The progress sink discards every status; the test only looks at the result and at
            // the doubles.
            var running = await CreateRunner().Run(message, new InlineProgress<IProgressStatus>(_ => { }), CancellationToken.None, new PerfMonitor());

            // Assert.Same checks identity. The bundle got the very message the factory made, and
            // it was handed the running app that Run returns.
            Assert.Same(magnetoMessage, _magneto.BundleRequest);
            Assert.Same(running, _magneto.LaunchedEntryPoint);
            // The runner hands the browser from Browsers to the entry point through Initialize,
            // which the EntryPoint double keeps in its Browser field.
            Assert.Same(_browsers.App, ((EntryPoint)running).Browser);

            // The four other dependencies are left null; reading a descriptor here works with the
            // details cache alone.
            var callback = new ToolbarCallbackForMagnetoWeb(_details, null, null, null, null);
            // Begin and End form the async pair the host calls, and the instance id from the
            // launch message is the key into the cache.
            var descriptor = callback.EndGetBrowserApplicationDescriptor(callback.BeginGetBrowserApplicationDescriptor(message.AppInstanceId, null, null));
            // 21 and "Portal" are BrowserApp's BrowserAppId and AppKey, so the descriptor is built
            // from the browser that opened.
            Assert.Equal((21, "Portal"), (descriptor.BrowserAppId, descriptor.AppKey));
            // 800 by 600 are the WindowWidth and WindowHeight set in CreateWebApp.
            Assert.Equal(("Portal", 800, 600, true, false), (descriptor.Browser.Title, descriptor.Browser.InitialWidth, descriptor.Browser.InitialHeight, descriptor.Browser.IsMainWindow, descriptor.Browser.IsPopup));
            // The app's only engine setting is the WebView2 descriptor that CreateWebApp puts in
            // its browser technology.
            Assert.True(descriptor.Browser.IsOnMicrosoftEdgeBrowserEngine);

            // Once the browser closes, its details are gone: a host asking again waits.
            _browsers.App.RaiseClosed();
            Assert.False(_details.Get(message.AppInstanceId).IsCompleted);
        }

        [Fact]
        public async Task A_workspace_entry_point_opens_in_its_magneto_bundle_and_closes_with_it()
        {
            // A DesktopShellEntryPoint app, not a Web one, that supports workspaces and names both
            // its bundle and its entry point key.
            var app = LaunchServicesTests.CreateApp<MagnetoApp>(AppType.DesktopShellEntryPoint, "Blotter", "https://portal.test/", details =>
            {
                details.SupportsWorkspaces = true;
                details.DesktopShellBundleAppKey = "Desk";
                details.DesktopShellEntryPointKey = "Blotter";
            });
            // Only the web and Magneto app factories are given and the rest are null, so this app
            // type has to be served by the Magneto one.
            var messages = new LaunchMessageFactory(CreateWebMessages(), null, null, null, null, new MagnetoAppLaunchMessageFactory(), null, null, null);

            // The inner layout passed with the RestoreLayout referrer is expected to reach the
            // message unchanged, as the assertion after the run checks.
            var message = Assert.IsAssignableFrom<IMagnetoAppLaunchMessage>(messages.Create(app, new LaunchParameters(LaunchReferrer.RestoreLayout, providedInnerLayout: "<layout/>")));
            // MagnetoAppRunner takes the same Magneto double, so the bundle launch and the entry
            // point hand-off are recorded just as for web apps.
            var running = (IMagnetoRunningApplication)await new MagnetoAppRunner(_magneto).Run(message, new InlineProgress<IProgressStatus>(_ => { }), CancellationToken.None, new PerfMonitor());

            // "Blotter" is the DesktopShellEntryPointKey and "Desk" the DesktopShellBundleAppKey
            // set on the app above.
            Assert.Equal(("Blotter", "Desk", "<layout/>"), (message.MagnetoAppLaunchDetails.CalculatedEntryPointKey, message.MagnetoAppLaunchDetails.BundleAppKey, message.ProvidedInnerLayout));
            Assert.Same(message, _magneto.BundleRequest);
            Assert.Same(running, _magneto.LaunchedEntryPoint);
            var closed = new List<AppClosingReason>();
            running.ApplicationClosed += (_, args) => closed.Add(args.Reason);
            // There are two close notices in a row, but only the first raises ApplicationClosed,
            // with its own reason. So closed ends as [No] and the later ToolbarClosing is dropped.
            running.OnEntryPointClosed(AppClosingReason.No);
            running.OnEntryPointClosed(AppClosingReason.ToolbarClosing);
            Assert.Equal(AppClosingReason.No, Assert.Single(closed));
        }

        [Fact]
        public void A_web_app_without_a_magneto_bundle_gets_a_plain_web_message_for_its_own_window()
        {
            // A null bundle key sends the factory down the plain web path.
            var app = CreateWebApp(null);

            var message = CreateMessage(app);

            // IsType needs the exact class, so a Magneto subtype would fail here.
            Assert.IsType<WebAppLaunchMessage>(message);
            // The message points to the same app and details objects the app carries.
            Assert.Same(app, message.WebApp);
            Assert.Same(app.WebAppDetails, message.WebAppDetails);
        }

        [Fact]
        public async Task A_browser_that_fails_to_open_fails_the_launch_and_the_waiting_host_gets_the_failure()
        {
            var message = CreateMessage(CreateWebApp("MagnetoWeb"));
            // Thrown from LaunchWebBrowserApp itself, before any task exists.
            _browsers.Failure = new InvalidOperationException("no browser host");

            // The browser host's exception comes out of Run as the same type with the same
            // message.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => CreateRunner().Run(message, new InlineProgress<IProgressStatus>(_ => { }), CancellationToken.None, new PerfMonitor()));

            Assert.Equal("no browser host", error.Message);
            // No entry point reached the bundle once the browser failed.
            Assert.Null(_magneto.LaunchedEntryPoint);
            var callback = new ToolbarCallbackForMagnetoWeb(_details, null, null, null, null);
            // The host asks only after the launch has failed, so the cache has to keep the failure
            // for that instance id until it is asked.
            var hostAsks = callback.BeginGetBrowserApplicationDescriptor(message.AppInstanceId, null, null);
            // End surfaces the very exception object from Browsers, wrapped in an
            // AggregateException.
            var hostError = Assert.Throws<AggregateException>(() => callback.EndGetBrowserApplicationDescriptor(hostAsks));
            Assert.Same(_browsers.Failure, hostError.InnerException);
        }

        [Fact]
        public async Task A_browser_that_opens_after_its_bundle_failed_is_closed()
        {
            var message = CreateMessage(CreateWebApp("MagnetoWeb"));
            // The bundle launch fails while the browser launch is still pending on Opening.
            _magneto.Failure = new InvalidOperationException("no bundle");
            _browsers.Opening = new TaskCompletionSource<IWebBrowserApp>();

            await Assert.ThrowsAsync<InvalidOperationException>(() => CreateRunner().Run(message, new InlineProgress<IProgressStatus>(_ => { }), CancellationToken.None, new PerfMonitor()));
            // The browser opens only after Run has already thrown, so closing it is left to what
            // the runner set up before failing.
            _browsers.Opening.SetResult(_browsers.App);

            var closed = _browsers.App.ForceClosed.Task;
            // WhenAny returns the delay if ForceClose never comes, which fails Assert.Same after 5
            // seconds instead of hanging the test.
            Assert.Same(closed, await Task.WhenAny(closed, Task.Delay(TimeSpan.FromSeconds(5))));
        }

        [Fact]
        public void A_web_bundle_launch_gets_the_host_addresses_and_opens_the_callback_host_once()
        {
            var hosts = new Hosts();
            var callback = new ToolbarCallbackForMagnetoWeb(_details, null, null, null, null);
            // The callback is given as a factory; the opened host has to serve the exact instance
            // that the factory returns.
            var launcher = new MagnetoWebBundleLauncher(hosts, () => callback, new MagnetoWebHostAddresses());
            var first = CreateMessage(CreateWebApp("MagnetoWeb"));
            var second = CreateMessage(CreateWebApp("MagnetoWeb"));

            // Two launches through one launcher show the callback host opening once while each
            // launch gets its own parameters.
            launcher.PrepareMagnetoWebLaunch(first);
            launcher.PrepareMagnetoWebLaunch(second);

            var address = new MagnetoWebHostAddresses();
            // A fresh MagnetoWebHostAddresses is expected to give the same addresses as the
            // launcher's own instance.
            Assert.Equal(address.GetMagnetoHostAddress(), first.Parameters["/ServiceHost.Address"]);
            Assert.Equal(address.GetCallbackForMagnetoHostAddress(), first.Parameters["/ServiceHost.CallbackAddress"]);
            // Each launch gets its own /WaitHandler value, and the two differ.
            Assert.NotEqual(first.Parameters["/WaitHandler"], second.Parameters["/WaitHandler"]);
            // One host serves both launches.
            var opened = Assert.Single(hosts.Opened);
            // The host listens at the callback address, parsed as a Uri.
            Assert.Equal(new Uri(address.GetCallbackForMagnetoHostAddress()), opened.Config.Address);
            Assert.Same(callback, opened.Service);
        }

        private MagnetoWebAppRunner CreateRunner()
        {
            // _magneto fills two parameters, as bundle repository and as entry point factory.
            // _details is the same cache the tests' callbacks read.
            return new MagnetoWebAppRunner(_magneto, _details, new ToolbarContext(), _magneto, null, _browsers);
        }

        private static IWebAppLaunchMessage CreateMessage(WebApp app)
        {
            // Every message built here comes from the MyApps referrer.
            return CreateWebMessages().Create(app, new LaunchParameters(LaunchReferrer.MyApps));
        }

        /// <summary>
        /// The web factory is handed the Magneto web factory, which produces the messages for apps
        /// that name a bundle.
        /// </summary>
        private static WebAppLaunchMessageFactory CreateWebMessages() => new WebAppLaunchMessageFactory(new MagnetoWebAppLaunchMessageFactory());

        /// <summary>
        /// A null bundleAppKey yields a plain web app, and "MagnetoWeb" yields a Magneto web one.
        /// </summary>
        private static WebApp CreateWebApp(string bundleAppKey)
        {
            var engine = new BrowserEngineDescriptor(BrowserEngineType.WebView2, "webview2", "default", false, true);
            var app = LaunchServicesTests.CreateApp<WebApp>(AppType.Web, "Portal", "https://portal.test/", details =>
            {
                details.DesktopShellBundleAppKey = bundleAppKey;
                details.WindowWidth = 800;
                details.WindowHeight = 600;
                details.Resizeable = true;
                details.BrowserTechnology = new BrowserTechnology(engine, BrowserContainerType.Default);
            });
            return app;
        }

        // The bundle process and the host's side of each entry point launched in it.
        private sealed class Magneto : IMagnetoBundleRepository, IMagnetoWebRunningAppFactory
        {
            /// <summary>
            /// Set before any failure is thrown, so the request is recorded even when the launch
            /// fails.
            /// </summary>
            public IMagnetoAppLaunchMessage BundleRequest;
            public IMagnetoRunningApplication LaunchedEntryPoint;
            public Exception Failure;

            public Task<IMagnetoBundleRunningApplication> LaunchBundle(IMagnetoAppLaunchMessage magnetoAppLaunchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
            {
                BundleRequest = magnetoAppLaunchMessage;
                if (Failure != null)
                {
                    // Thrown from the call itself, not returned as a faulted task.
                    throw Failure;
                }

                return Task.FromResult<IMagnetoBundleRunningApplication>(new Bundle(this));
            }

            /// <summary>
            /// Any use of this overload fails the test with NotSupportedException.
            /// </summary>
            public Task<IMagnetoBundleRunningApplication> LaunchBundle(ILaunchMessage bundleLaunchMessage, IProgress<IProgressStatus> progress = null, CancellationToken cancellationToken = default)
                => throw new NotSupportedException();

            /// <summary>
            /// Binds each entry point to its message and bundle; its browser arrives later through
            /// Initialize.
            /// </summary>
            public IMagnetoWebRunningApp Create(IMagnetoWebAppLaunchMessage launchMessage, IMagnetoBundleRunningApplication runningWebBundle)
                => new EntryPoint(launchMessage, runningWebBundle);
        }

        private sealed class Bundle : IMagnetoBundleRunningApplication
        {
            private readonly Magneto _magneto;
            public Bundle(Magneto magneto) => _magneto = magneto;

            public event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed = delegate { };
            public int? ProcessId => 4242;
            public IProcess Process => null;
            public ILaunchMessage LaunchMessage => null;
            public void BringToFront() { }
            public Task CloseApplication(AppClosingReason reason) => Task.CompletedTask;
            public void TryReload(ILaunchMessage launchMessage) { }
            public void OnCloseComponent(string componentViewKey) { }
            public void OnOpenComponent(string componentViewKey, string correlationId) { }
            public Task OnOpenWindowComponent(string componentViewKey, string correlationId, IntPtr messageWindowHandle, bool isRestoredFromLayout) => Task.CompletedTask;
            public RelatedAppDescription[] GetRelatedApps(string correlationId) => new RelatedAppDescription[0];
            public Task LaunchRelatedApp(string appKey) => Task.CompletedTask;
            public Task SetComponentLayouts(string[] componentLayouts) => Task.CompletedTask;
            public void Initialize(IProcess process, IMagnetoAmbassadorProxy ambassadorProxy, BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle.Wcf.IMagnetoAmbassadorClient wcfAmbassadorClient) { }
            public Task BringEntryPointToFront(string entryPointInstanceId) => Task.CompletedTask;

            /// <summary>
            /// Records the running app the bundle is asked to launch, for the identity checks.
            /// </summary>
            public Task LaunchEntryPoint(IMagnetoRunningApplication magnetoRunningApplication)
            {
                _magneto.LaunchedEntryPoint = magnetoRunningApplication;
                return Task.CompletedTask;
            }
        }

        private sealed class EntryPoint : IMagnetoWebRunningApp
        {
            public EntryPoint(IMagnetoWebAppLaunchMessage message, IMagnetoBundleRunningApplication bundle)
            {
                MagnetoAppLaunchMessage = message;
                Bundle = bundle;
            }

            /// <summary>
            /// A public field, so the first test can cast the running app and read which browser
            /// Initialize got.
            /// </summary>
            public IWebBrowserApp Browser;
            public event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed = delegate { };
            public IMagnetoAppLaunchMessage MagnetoAppLaunchMessage { get; }
            public IMagnetoBundleRunningApplication Bundle { get; }
            public IWebBrowserApp WebBrowserApp => Browser;
            public int? ProcessId => null;
            public IProcess Process => null;
            public ILaunchMessage LaunchMessage => MagnetoAppLaunchMessage;
            public void Initialize(IWebBrowserApp webBrowserApp) => Browser = webBrowserApp;
            /// <summary>
            /// Empty here; only the running app from MagnetoAppRunner is closed in these tests.
            /// </summary>
            public void OnEntryPointClosed(AppClosingReason appClosingReason) { }
            public void BringToFront() { }
            public Task CloseApplication(AppClosingReason reason) => Task.CompletedTask;
            public void TryReload(ILaunchMessage launchMessage) { }
            public void Refresh() { }
            public Task Reauthenticate() => Task.CompletedTask;
            public Task OnSessionExpired() => Task.CompletedTask;
            public Task OnSessionRestoring() => Task.CompletedTask;
            public Task OnSessionRestored() => Task.CompletedTask;
        }

        // The out-of-process browser host.
        private sealed class Browsers : IWebBrowserAppLauncher
        {
            /// <summary>
            /// The one browser every successful launch returns; tests raise its Closed event and
            /// watch for its ForceClose through it.
            /// </summary>
            public readonly BrowserApp App = new BrowserApp();
            public Exception Failure;
            public TaskCompletionSource<IWebBrowserApp> Opening;

            public Task<IWebBrowserApp> LaunchWebBrowserApp(IWebAppLaunchMessage webAppLaunchMessage, IProgress<IProgressStatus> progress, IPerformanceMonitor perfMonitor, CancellationToken cancellationToken)
            {
                // Failure wins over Opening: a set Failure throws even when a pending Opening is
                // also set.
                if (Failure != null)
                {
                    throw Failure;
                }

                // A set Opening keeps the launch pending until the test completes it; otherwise
                // the launch completes at once with App.
                return Opening?.Task ?? Task.FromResult<IWebBrowserApp>(App);
            }
        }

        private sealed class BrowserApp : IWebBrowserApp
        {
            /// <summary>
            /// Every event starts with an empty handler, so raising it with no subscribers cannot
            /// throw.
            /// </summary>
            public event Action<WebBrowserWindowAction> WindowActionRequested = delegate { };
            public event Action<string> TitleChanged = delegate { };
            public event Action<BrowserSize> SizeChanged = delegate { };
            public event Action Closed = delegate { };
            public event Action<WebBrowserLoadStatusChangedDto> LoadStatusChanged = delegate { };
            public event Action<WebBrowserWindowFlashingDescriptorDto> WindowFlashingChanged = delegate { };
            public event Action<IntPtr> BrowserWindowChanged = delegate { };
            public event Action<BrowserBadgeDto> BadgeChanged = delegate { };
            public event Func<BrowserBadgeDto> BadgeRequested = () => null;
            public event Action<TabStatusColor> TabStatusColorChanged = delegate { };
            public string AppKey => "Portal";
            public int BrowserAppId => 21;
            public IntPtr BrowserHwnd => IntPtr.Zero;
            public int? BrowserId => 3;
            public int? ProcessId => 4343;
            public string BrowserHostAddress => "net.pipe://localhost/browser";
            /// <summary>
            /// Completed by ForceClose; TrySetResult keeps a second ForceClose from throwing.
            /// </summary>
            public readonly TaskCompletionSource<bool> ForceClosed = new TaskCompletionSource<bool>();
            public Task ForceClose()
            {
                ForceClosed.TrySetResult(true);
                return Task.CompletedTask;
            }
            public Task Close() => Task.CompletedTask;
            public Task Reauthenticate() => Task.CompletedTask;
            public void Refresh() { }
            public void ChangeQueryString(string queryString) { }
            public void SetDialogHandler(IWebBrowserDialogHandler handler) { }
            public void SetMenuHandler(IWebBrowserApplicationMenuHandler handler) { }
            public void SetLayoutHandler(IWebBrowserLayoutHandler handler) { }
            public Task OnSessionExpired() => Task.CompletedTask;
            public Task OnSessionRestored() => Task.CompletedTask;
            public Task ReloadApp() => Task.CompletedTask;
            /// <summary>
            /// Lets a test fire Closed, which the first test uses to see the browser's details
            /// dropped from the cache.
            /// </summary>
            public void RaiseClosed() => Closed();
        }

        private sealed class Hosts : IOutProcServiceHostFactory
        {
            /// <summary>
            /// Every host opened, in order.
            /// </summary>
            public readonly List<Host> Opened = new List<Host>();

            public IOutProcServiceHost Open<T>(IOutProcServiceHostConfig config, T serviceInstance) where T : class
            {
                var host = new Host(config, serviceInstance);
                Opened.Add(host);
                return host;
            }
        }

        private sealed class Host : IOutProcServiceHost
        {
            public Host(IOutProcServiceHostConfig config, object service)
            {
                Config = config;
                Service = service;
            }

            public IOutProcServiceHostConfig Config { get; }
            public object Service { get; }
            public void Dispose() { }
        }
    }
}
