using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebApps;
using BrariVan.Toolbar.WebApps.BrowsersCache;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Xunit;

namespace BrariVan.Tests.WebBrowsers
{
    // Browsers preloaded in a host ahead of a launch, per app and URL.
    public class PreloadedBrowsersCacheTests
    {
        // A host that preloads browsers (failing the first `failures` times) and records what it closes.
        private sealed class PreloadingHost : IWebBrowserHost
        {
            private int _failures;
            public int Attempts;
            public readonly List<int> Preloaded = new List<int>();

            public PreloadingHost(int failures) { _failures = failures; }

            public Task<int> PreloadWebBrowser(int browserId, string preloadUrl, string appKey, CancellationToken cancellationToken)
            {
                lock (Preloaded)
                {
                    Attempts++;
                    if (_failures-- > 0)
                        return Task.FromException<int>(new InvalidOperationException("host refused"));
                    Preloaded.Add(browserId);
                }
                return Task.FromResult(browserId);
            }

            public string HostAddress => "net.pipe://localhost/test";
            public BrowserEngineDescriptor Engine => null;
            public Task<int> Exited => new TaskCompletionSource<int>().Task;
            public event Action<int, string, BrowserEngineDescriptor, WebBrowserRendererCrashInfoDto> RendererCrashed { add { } remove { } }
            public Task<IWebBrowser> CreateWebBrowser(WebBrowserProperties properties, IProgress<IProgressStatus> progress = null, IPerformanceMonitor perfMonitor = null, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task CloseWebBrowser(int browserId) => throw new NotSupportedException();
            public Task ForceCloseWebBrowser(int browserId) => Task.CompletedTask;
            public Task ExecuteJavaScript(int browserId, string javaScript) => throw new NotSupportedException();
            public Task Exit() => throw new NotSupportedException();
            public void OnDialogClose(Guid dialogId, WebBrowserDialogResultStatus result) => throw new NotSupportedException();
            public void OnRendererCrashed(int browserId, WebBrowserRendererCrashInfoDto crashInfoDto) => throw new NotSupportedException();
            public Task EnsureHasAuthenticationCookies() => throw new NotSupportedException();
            public void OnCommandMenuItemExecuted(string itemKey) => throw new NotSupportedException();
            public void OnApplicationVersionUpdated(int browserId) => throw new NotSupportedException();
            public void NotifyPreferenceUpdated(PreferenceUpdateDto update) => throw new NotSupportedException();
            public void CancelDownload(int browserId, uint downloadId) => throw new NotSupportedException();
            public bool HasBrowserWithId(int browserId) => throw new NotSupportedException();
            public Task<SecureString> NavigateAndReadCookie(string startingUrl, string endingUrlRegex, string cookieName, bool deleteCookieOnCompletion, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task SetCookie(Cookie cookie) => throw new NotSupportedException();
            public Task DeleteCookie(string url, string name) => throw new NotSupportedException();
        }

        private sealed class CountingCache : IPreloadedBrowsersCache
        {
            public int Closed;
            public bool TryGetBrowserId(out Task<int> browserId) { browserId = null; return false; }
            public void CloseWebBrowsers() => Closed++;
        }

        [Fact]
        public void An_app_cache_is_rebuilt_for_a_new_url_and_the_old_one_closed()
        {
            var created = new List<(string url, CountingCache cache)>();
            var appCache = new AppPreloadedBrowsersCache("app.key", (url, appKey) =>
            {
                var cache = new CountingCache();
                created.Add((url, cache));
                return cache;
            });

            appCache.TryGetBrowserId("https://127.0.0.1/a", out _);
            appCache.TryGetBrowserId("https://127.0.0.1/a", out _);
            appCache.TryGetBrowserId("https://127.0.0.1/b", out _);

            Assert.Equal(new[] { "https://127.0.0.1/a", "https://127.0.0.1/b" }, created.ConvertAll(c => c.url));
            Assert.Equal(1, created[0].cache.Closed);
            Assert.Equal(0, created[1].cache.Closed);
        }

        [Fact]
        public async Task A_browser_preloaded_after_a_take_is_handed_out_next()
        {
            var host = new PreloadingHost(failures: 0);
            var cache = new PreloadedBrowsersCache(new IdGenerator(), host, "https://127.0.0.1/app", "app.key", 1);

            Assert.False(cache.TryGetBrowserId(out _));
            await WaitUntil(() => host.Preloaded.Count == 1);

            // The preload is queued just after the host has made it.
            Task<int> browserId = null;
            await WaitUntil(() => cache.TryGetBrowserId(out browserId));
            Assert.Equal(host.Preloaded[0], await browserId);
        }

        [Fact]
        public async Task A_failed_preload_does_not_stop_the_cache_from_refilling()
        {
            var host = new PreloadingHost(failures: 1);
            var cache = new PreloadedBrowsersCache(new IdGenerator(), host, "https://127.0.0.1/app", "app.key", 1);

            cache.TryGetBrowserId(out _);
            await WaitUntil(() => host.Attempts == 1);
            Task<int> failed = null;
            await WaitUntil(() => cache.TryGetBrowserId(out failed));
            await Assert.ThrowsAsync<InvalidOperationException>(() => failed);

            await WaitUntil(() => host.Preloaded.Count == 1);
            Task<int> browserId = null;
            await WaitUntil(() => cache.TryGetBrowserId(out browserId));
            Assert.Equal(host.Preloaded[0], await browserId);
        }

        [Fact]
        public async Task A_cache_closed_after_a_take_preloads_nothing_more()
        {
            var host = new PreloadingHost(failures: 0);
            var cache = new PreloadedBrowsersCache(new IdGenerator(), host, "https://127.0.0.1/app", "app.key", 1);

            cache.TryGetBrowserId(out _);
            cache.CloseWebBrowsers();

            // The refill that the take scheduled is due after five seconds.
            await Task.Delay(TimeSpan.FromSeconds(8));
            Assert.Equal(0, host.Attempts);
        }

        private static async Task WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(15);
            bool met;
            while (!(met = condition()) && DateTime.UtcNow < deadline)
                await Task.Delay(100);
            Assert.True(met);
        }
    }
}
