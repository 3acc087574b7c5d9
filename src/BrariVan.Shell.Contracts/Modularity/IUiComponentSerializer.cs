/*
 * Loads and saves a UI component against a layout section on behalf of a controller,
 * asynchronously, with SaveAsync reporting a bool. The generic form is contravariant, so a
 * serializer for a base controller type also serves derived controllers.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Modularity
{
    public interface IUiComponentSerializer
    {
        Task<object> LoadAsync(IController controller, ILayoutSection section);
        Task<bool> SaveAsync(IController controller, ILayoutSection section, object component);
    }

    public interface IUiComponentSerializer<in TController> where TController : IController
    {
        Task<object> LoadAsync(TController controller, ILayoutSection section);
        Task<bool> SaveAsync(TController controller, ILayoutSection section, object component);
    }
}
