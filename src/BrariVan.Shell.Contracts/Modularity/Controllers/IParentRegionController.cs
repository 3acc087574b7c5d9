/*
 * Adds an asynchronous request to move into the region named by a key, completing with a key.
 */
namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using System.Threading.Tasks;

    public interface IParentRegionController : IController
    {
        Task<UiKey> MoveToRegion(UiKey regionKey);
    }
}
