using BrariVan.Toolbar.Applications.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.AppActivationService
{
    /// <summary>
    /// Triggers restart of an app (no matter if we are going to finish it with
    /// closing the toolbar or using an app activation)
    /// Supports SingleSignOn applications only.
    /// </summary>
    public interface IRestartAppService
    {
        /// <summary>
        /// Restarts the given running app.
        /// </summary>
        Task RestartApp(IRunningApplication app);
    }
}
