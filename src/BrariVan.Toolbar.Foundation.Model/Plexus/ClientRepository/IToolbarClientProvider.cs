/*
 * Declares async access to the generated IToolbarClient.
 */
using Generated.BrariVan;
using Plexus;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;

public interface IToolbarClientProvider
{
    Task<IToolbarClient> GetToolbarClient();
}
