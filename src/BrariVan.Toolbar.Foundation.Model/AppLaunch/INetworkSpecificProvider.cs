/*
 * Fetches network-specific settings asynchronously as a single string.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface INetworkSpecificProvider
    {
        Task<string> GetNetworkSpecificSettings();
    }
}
