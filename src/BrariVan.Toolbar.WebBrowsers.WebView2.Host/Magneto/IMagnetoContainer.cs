/*
 * Per-browser layout contract. A layout is set from content state or from a default, which can be
 * skipped when one already exists, and is read asynchronously. Layout response messages and
 * container connection events are passed back in.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.WebBrowsers.Chromium.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Magneto
{
    public interface IMagnetoContainer
    {
        void SetLayout(int browserId, string contentState);
        void SetDefaultLayout(int browserId, bool skipIfAlreadyExists);
        Task<GetLayoutResponse> GetLayout(int browserId);
        void OnGetLayoutResponse(GetLayoutResponseMessage getLayoutResponseMessage);
        void OnConnectedToMagnetoContainer(int browserId);
    }
}
