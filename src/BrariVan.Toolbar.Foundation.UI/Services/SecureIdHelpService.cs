/*
 * Opens a fixed image that explains SecurID passcodes in the user's default browser.
 * ShowInfographic hands the constant address to the browser service and returns that task without
 * awaiting it, so any failure surfaces to the caller.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Foundation.UI.Services
{
    internal sealed class SecureIdHelpService : ISecureIdHelpService
    {
        private const string SecurIDPasscodeInfographicUrl = "https://remote-access.example/dana-na/auth/url_default/images/SecurIDPasscodeInfographic.png";
        private readonly IDefaultBrowserService _defaultBrowserService;

        public SecureIdHelpService(IDefaultBrowserService defaultBrowserService)
        {
            _defaultBrowserService = defaultBrowserService;
        }

        public Task ShowInfographic()
        {
			return _defaultBrowserService.OpenUrlAsync(SecurIDPasscodeInfographicUrl);
        }
    }
}
