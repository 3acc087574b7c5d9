/*
 * Declares one async getter that returns an IMagnetoWindowManagerClient.
 */
using System.Threading.Tasks;
using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;

internal interface IMagnetoWindowManagerClientProvider
{
    Task<IMagnetoWindowManagerClient> GetMagnetoWindowManagerClient();
}
