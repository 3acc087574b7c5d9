/*
 * Defines one callback for reacting to a failed app installation.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IAppInstallationErrorHandler
    {
        void HandleError(string appKey, string appName, int exitCode, string appInstanceId);
    }
}
