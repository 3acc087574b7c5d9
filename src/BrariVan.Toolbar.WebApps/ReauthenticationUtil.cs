/*
 * Builds JavaScript for web apps from embedded script templates by plain text substitution of
 * ${...} placeholders. GetReauthenticateScript first fills the time-to-invalidate address and has
 * the reauthentication service turn it into an authenticated address. It then places that address
 * into the reauthenticate template.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.WebApps
{
    internal static class ReauthenticationUtil
    {
        private const string BrandBarScriptResourceName = "BrariVan.Toolbar.WebApps.Resources.InjectBrandBar.js";
        private const string ReauthenticateScriptResourceName = "BrariVan.Toolbar.WebApps.Resources.Reauthenticate.js";
        /// <summary>
        /// The server address is prepended with no separator, so serverUri must already end with a
        /// slash for the path to join correctly.
        /// </summary>
        private const string ReauthenticateDetailsUrl = "${serverUrl}appmarket/api/getTimeToInvalidate?appId=${appId}&reauthenticate=true";

        public static string GetInjectBrandBarScript(string serverUri, int appId)
        {
            // StringBuilder.Replace swaps every occurrence of a placeholder. The id uses the
            // invariant culture, so it reads the same under any thread culture.
            return new System.Text.StringBuilder(EmbeddedResourceHelper.GetFileContents(BrandBarScriptResourceName, false))
                .Replace("${serverUrl}", serverUri)
                .Replace("${appId}", appId.ToString(CultureInfo.InvariantCulture))
                .ToString();
        }
        public static async Task<string> GetReauthenticateScript(IWebAppReauthenticationService reauthenticationService, string serverUri, int appId, TimeSpan? sessionTimeout)
        {
            var detailsUrl = new System.Text.StringBuilder(ReauthenticateDetailsUrl)
                .Replace("${serverUrl}", serverUri)
                .Replace("${appId}", appId.ToString(CultureInfo.InvariantCulture))
                .ToString();
            detailsUrl = await reauthenticationService.GetAuthenticatedUri(detailsUrl, "APP0", sessionTimeout).ConfigureAwait(false);
            return new System.Text.StringBuilder(EmbeddedResourceHelper.GetFileContents(ReauthenticateScriptResourceName, false))
                .Replace("${url}", detailsUrl)
                .ToString();
        }
    }
}
