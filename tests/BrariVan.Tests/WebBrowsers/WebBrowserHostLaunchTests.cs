/*
 * Covers two things: how WebBrowserHostProcessFactory picks a launch strategy for each engine
 * type, and how WebBrowserServiceCallbackHandler passes menu item creation on to a cached browser.
 * The Factory helper builds a toolbar context whose local configuration sets the Chromium host
 * switch, and hands the factory two recording strategies through delegates. Each test then reads
 * which strategy received which engine. The menu test registers a RealProxy-backed browser in
 * WebBrowserCache under id 1 and sends two create calls, the first of which throws inside the
 * proxy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.WebApps;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Xunit;

namespace BrariVan.Tests.WebBrowsers
{
    // The toolbar starts a browser host process per engine: a local executable or an installed package.
    public class WebBrowserHostLaunchTests
    {
        /// <summary>
        /// One class implements both strategy interfaces, so the local and package roles record in
        /// the same way. Start stores the engine type and returns a null process, so nothing is
        /// actually launched.
        /// </summary>
        private sealed class RecordingStrategy : IWebBrowserHostLocalLaunchStrategy, IWebBrowserHostPackageLaunchStrategy
        {
            public readonly List<BrowserEngineType> Started = new List<BrowserEngineType>();

            public Task<IProcess> Start(BrowserEngineDescriptor engineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
            {
                Started.Add(engineDescriptor.Type);
                return Task.FromResult<IProcess>(null);
            }
        }

        /// <summary>
        /// Only useLocalChromiumHost varies; the other LocalConfiguration arguments are fixed. Each
        /// delegate returns the same instance every time, so starts add up in one list per
        /// strategy.
        /// </summary>
        private static (WebBrowserHostProcessFactory, RecordingStrategy local, RecordingStrategy package) Factory(bool useLocalChromiumHost)
        {
            var context = new ToolbarContext();
            context.UpdateLocalConfiguration(new LocalConfiguration("1.0", false, null, false, useLocalChromiumHost: useLocalChromiumHost));
            var local = new RecordingStrategy();
            var package = new RecordingStrategy();
            return (new WebBrowserHostProcessFactory(context, () => local, () => package), local, package);
        }

        /// <summary>
        /// The descriptor is named after its engine type, and all other arguments are the same in
        /// every test.
        /// </summary>
        private static BrowserEngineDescriptor Engine(BrowserEngineType type) => new BrowserEngineDescriptor(type, type.ToString(), "default", false, true);

        [Fact]
        public async Task IE_and_WebView2_hosts_start_from_local_executables_and_Chromium_from_its_package()
        {
            var (factory, local, package) = Factory(useLocalChromiumHost: false);

            // Engines are started one after another in this order, and the assertions below
            // compare the recorded arrays in that same order.
            foreach (var type in new[] { BrowserEngineType.InternetExplorer, BrowserEngineType.InternetExplorerCompatible, BrowserEngineType.WebView2, BrowserEngineType.Chromium })
            {
                await factory.Start(Engine(type), null, CancellationToken.None);
            }

            // With the local Chromium switch off, only Chromium goes to the package strategy;
            // every other engine starts locally.
            Assert.Equal(new[] { BrowserEngineType.InternetExplorer, BrowserEngineType.InternetExplorerCompatible, BrowserEngineType.WebView2 }, local.Started.ToArray());
            Assert.Equal(new[] { BrowserEngineType.Chromium }, package.Started.ToArray());
        }

        [Fact]
        public async Task Chromium_starts_locally_when_the_configuration_asks_for_the_local_host()
        {
            var (factory, local, package) = Factory(useLocalChromiumHost: true);

            await factory.Start(Engine(BrowserEngineType.Chromium), null, CancellationToken.None);

            // Turning the switch on moves Chromium to the local strategy and leaves the package
            // strategy unused.
            Assert.Equal(new[] { BrowserEngineType.Chromium }, local.Started.ToArray());
            Assert.Empty(package.Started);
        }

        [Fact]
        public async Task An_engine_no_strategy_knows_is_refused()
        {
            var (factory, local, package) = Factory(useLocalChromiumHost: false);

            // A type value the factory does not handle must throw ArgumentOutOfRangeException
            // before either strategy is called, as the empty lists confirm.
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => factory.Start(Engine((BrowserEngineType)42), null, CancellationToken.None));
            Assert.Empty(local.Started);
            Assert.Empty(package.Started);
        }

        // An embedded browser in the host that records the menu items it creates and fails on one titled "broken".
        private sealed class MenuBrowser : RealProxy
        {
            public readonly List<string> Created = new List<string>();

            public MenuBrowser() : base(typeof(IWebBrowserEventsConsumer)) { }

            /// <summary>
            /// Every interface call on the transparent proxy arrives here. get_Embedded returns a
            /// completed task, TryCreateMenuItem either records the title or throws, and any other
            /// member returns null.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = null;
                if (call.MethodName == "get_Embedded")
                    result = Task.CompletedTask;
                else if (call.MethodName == nameof(IWebBrowserEventsConsumer.TryCreateMenuItem))
                {
                    var title = ((WebBrowserMenuItemCreateMessageDto)call.Args[0]).Title;
                    if (title == "broken")
                        return new ReturnMessage(new ArgumentException("bad icon"), call);
                    // The list is locked because the test polls it under the same lock while the
                    // handler may add to it.
                    lock (Created) Created.Add(title);
                    result = true;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void A_menu_item_the_browser_fails_to_create_does_not_stop_the_later_ones()
        {
            var cache = new WebBrowserCache();
            // Only the cache is supplied; every other dependency of the handler is null.
            var callbacks = new WebBrowserServiceCallbackHandler(null, cache, null, null, null, null, null, null);
            var browser = new MenuBrowser();
            // The browser is registered under id 1, the id both create calls below use.
            cache.AddBrowser(1, (IWebBrowserEventsConsumer)browser.GetTransparentProxy(), null);

            // This call fails inside the proxy. The next call must still reach the browser.
            callbacks.TryCreateMenuItem(1, new WebBrowserMenuItemCreateMessageDto { Title = "broken" });
            callbacks.TryCreateMenuItem(1, new WebBrowserMenuItemCreateMessageDto { Title = "Print" });

            // The test polls for up to five seconds because the item may be created after
            // TryCreateMenuItem returns.
            Assert.True(SpinWait.SpinUntil(() => { lock (browser.Created) return browser.Created.Contains("Print"); }, TimeSpan.FromSeconds(5)));
            // The handler is disposed only after the check, so creation is not cut short.
            callbacks.Dispose();
        }
    }
}
