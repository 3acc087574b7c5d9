/*
 * Checks how DirectLinkHandler turns a launchApp link into the web app's own address. The handler
 * asks its IWebAppDetailsProvider for the app named by appKey. It merges the decoded appParams
 * into that address, and it reports the app's default window size. Links with another scheme or
 * another operation never reach the provider. An app the provider doesn't know leaves the link
 * unhandled.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Xunit;

namespace BrariVan.Tests.WebBrowsers
{
    // A web app's popup opened with the toolbar's launch-app direct link goes to that app's own address.
    public class DirectLinkHandlerTests
    {
        /// <summary>
        /// This provider records every key it is asked for and knows only "Quotes". Any other key
        /// gets null, the same as an unknown app.
        /// </summary>
        private sealed class Apps : IWebAppDetailsProvider
        {
            public readonly List<string> Asked = new List<string>();

            public WebAppDetailsForPopupDto GetWebAppDetails(string appKey, string appConfig = null)
            {
                Asked.Add(appKey);
                return appKey == "Quotes"
                    ? new WebAppDetailsForPopupDto("Quotes", "https://apps.local/quotes?v=2#top", "Quotes", 900, 600, false, null)
                    : null;
            }
        }

        [Fact]
        public void LaunchAppLinkBecomesTheAppAddressWithItsParamsAndSize()
        {
            var handler = new DirectLinkHandler(new Apps());
            const string link = "abprof:launchApp?appKey=Quotes&appParams=ric%3DVOD.L";

            Assert.True(handler.TryHandleDirectLink(link, out var converted));
            // The parameters join the app's existing query with "&" and go before the fragment:
            // "?v=2#top" plus "ric=VOD.L" gives "?v=2&ric=VOD.L#top".
            Assert.Equal("https://apps.local/quotes?v=2&ric=VOD.L#top", converted);
            Assert.True(handler.TryGetDefaultSizeForApplicationDirectLink(link, out var width, out var height, out var details));
            Assert.Equal((900, 600, "Quotes"), (width, height, details.AppName));
        }

        [Fact]
        public void OtherLinksAndUnknownAppsAreLeftAlone()
        {
            var apps = new Apps();
            var handler = new DirectLinkHandler(apps);

            // An https link with the same path and a link for a different operation are both
            // refused before the provider is asked, so Asked is still empty.
            Assert.False(handler.TryHandleDirectLink("https://apps.local/launchApp?appKey=Quotes", out _));
            Assert.False(handler.TryHandleDirectLink("abprof:addToMyApps?appKey=Quotes", out _));
            Assert.Empty(apps.Asked);
            // The operation name is matched without regard to case, which is why the provider is
            // asked for "Gone". The link still fails because the provider returns null for it.
            Assert.False(handler.TryHandleDirectLink("abprof:LAUNCHAPP?appKey=Gone", out var converted));
            Assert.Null(converted);
            Assert.Equal(new[] { "Gone" }, apps.Asked);
        }
    }
}
