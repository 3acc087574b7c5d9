using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.PasswordServices
{
    /// <summary>
    /// Warning: DO NOT USE in WebView's IWebBrowserCallback.OpenExternalWebPage - This will cause
    /// double opening of the default web browser.
    /// </summary>
    public interface IPasswordService
    {
        /// <summary>
        /// Each method returns false when the page could not be opened.
        /// </summary>
        Task<bool> TryOpenResetPasswordSite();
        Task<bool> TryOpenSetSecurityQuestionSite();
        Task<bool> TryOpenChangePasswordSite();
        Task<bool> TryOpenChangeExpiredPasswordSiteInDefaultBrowser();
        Task<bool> TryOpenSecurityAwarenessLinkInDefaultBrowser();
    }
}
