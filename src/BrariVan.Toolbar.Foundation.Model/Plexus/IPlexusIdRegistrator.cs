/*
 * Declares async registration and request of Plexus app instance ids.
 */
using System.Threading.Tasks;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IPlexusIdRegistrator
{
    Task RegisterPlexusInstanceId(UniqueId plexusAppInstanceId);
    Task<UniqueId> RequestPlexusInstanceId();
}
