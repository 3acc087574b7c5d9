/*
 * Declares an initial authentication, four reauthentication or invalidation calls, and two
 * variants that return a bool result.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Lite.Model.Configuration;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Services.Authentication
{
    public interface IAuthenticationService
    {
        Task Authenticate();
        /// <summary>
        /// Both flags default to false.
        /// </summary>
        Task<bool> ReauthenticateWithProvidedArguments(ILiteCommandLineArguments liteCommandLineArguments, bool waitForNewSaml = false, bool useSamlFromCmdArgs = false);
        Task ReauthenticateTransparently(string userName);
        Task<bool> ReauthenticateBasic(ISession lastSession);
        Task InvalidateSession();
    }
}
