/*
 * Feeds a NavigateError call straight into DWebBrowserEvents2Handler and checks the
 * NavigateErrorEventArgs it raises. The status number becomes a WinInetErrors value and a null
 * frame becomes an empty string. The top-level flag is true only when the browser that sent the
 * event is the one the handler wraps. A Cancel set by the subscriber is written back through the
 * ref argument.
 */
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.InternetExplorer.Implementation;
using MSHTML;
using Xunit;

namespace BrariVan.Tests.WebBrowsers
{
    // The IE host's event sink turning the browser's DWebBrowserEvents2 calls into ComWebBrowser's events.
    public class IEBrowserEventsTests
    {
        /// <summary>
        /// Only the members of IWebBrowser2 needed here are shown, and all of them are empty or
        /// return null, since the handler only compares browser instances.
        /// </summary>
        private sealed class FakeBrowser : IWebBrowser2
        {
            public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers) { }
            public void Refresh() { }
            public object Document => null;
            public string LocationURL => null;
            public bool Silent { get; set; }
            public bool RegisterAsBrowser { get; set; }
            public bool RegisterAsDropTarget { get; set; }
        }

        [Fact]
        public void Navigate_error_reaches_the_handler_as_status_and_level_and_its_cancel_goes_back_to_the_browser()
        {
            var browser = new FakeBrowser();
            // The sink is called through the COM event interface, as the browser would call it.
            // The cast below is only needed to subscribe.
            DWebBrowserEvents2 sink = new DWebBrowserEvents2Handler(null, new WebBrowserWrapper(browser));
            NavigateErrorEventArgs seen = null;
            ((DWebBrowserEvents2Handler)sink).NavigateError += (_, e) => { seen = e; e.Cancel = true; };

            // Status 404 is the value the assertion below expects to see as HTTP_STATUS_NOT_FOUND.
            object url = "http://127.0.0.1/missing", frame = null, status = 404;
            var cancel = false;
            sink.NavigateError(browser, ref url, ref frame, ref status, ref cancel);

            Assert.True(cancel);
            Assert.Equal("http://127.0.0.1/missing", seen.url);
            Assert.Equal(string.Empty, seen.targetframe);
            Assert.Equal(WinInetErrors.HTTP_STATUS_NOT_FOUND, seen.statuscode);
            Assert.True(seen.istoplevel);

            cancel = false;
            // A different FakeBrowser instance stands in for a child frame, so istoplevel must
            // come out false for it.
            sink.NavigateError(new FakeBrowser(), ref url, ref frame, ref status, ref cancel);
            Assert.False(seen.istoplevel);
        }
    }
}
