/*
 * Answers layout requests without a real layout: SetLayout and SetDefaultLayout do nothing, and
 * GetLayout always returns GetLayoutResponse.Failed. Incoming layout response messages are still
 * turned into GetLayoutResponse values and stored under their message id. Browsers that connect
 * are recorded in a set.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.WebBrowsers.Chromium.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto
{
    internal class MagnetoContainer: IMagnetoContainer
    {
        private readonly IWebView2Host _webView2Host;
        private readonly AwaitableDictionary<string, GetLayoutResponse> _layoutResponses = new AwaitableDictionary<string, GetLayoutResponse>();
        private readonly ConcurrentSet<int> _connectedBrowsers = new ConcurrentSet<int>();
        private static readonly ILog Log = LogManager.GetLogger<MagnetoContainer>();
        private static readonly TimeSpan MaxTimeToGetLayout = TimeSpan.FromSeconds(9);



        public MagnetoContainer(IWebView2Host webView2Host)
        {
            _webView2Host = webView2Host;
        }

        public void SetLayout(int browserId, string contentState)
        {
           // not implemented
        }

        public void SetDefaultLayout(int browserId, bool skipIfAlreadyExists)
        {
            // not implemented
        }

        public async Task<GetLayoutResponse> GetLayout(int browserId)
        {
            // Yield makes the returned task finish asynchronously, so callers resume after their
            // current work rather than inline.
            await Task.Yield();
            return GetLayoutResponse.Failed;
        }

        public void OnGetLayoutResponse(GetLayoutResponseMessage response)
        {
            // A failed message maps to GetLayoutResponse.Failed, and its layout is not used.
            var data = response.Success
                           ? GetLayoutResponse.CreateSuccess(response.Layout)
                           : GetLayoutResponse.Failed;

            _layoutResponses.SetValue(response.MessageId, data);
        }

        public void OnConnectedToMagnetoContainer(int browserId)
        {
           _connectedBrowsers.Add(browserId);
        }
    }
}
