/*
 * Offers two separate asynchronous boolean checks about Pandora's availability and its use as the
 * main UI.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IPandoraAvailabilityChecker
    {
        Task<bool> UsePandoraAsMainUi();
        Task<bool> IsPandoraAvailable();
    }
}
