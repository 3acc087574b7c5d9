/*
 * Combines a controller with asynchronous adding and removing of components, plus an asynchronous
 * Initialize taking one component; the component type parameter is contravariant.
 */
namespace BrariVan.Shell.Core.Modularity.Controllers
{
  using BrariVan.Shell.Contracts.Modularity.Controllers;
  using GarlaTro.UI.Contracts.Modularity.ComponentParts;
  using System.Threading.Tasks;

  public interface IContainerController<in TComponent>
    : IController
    , IContainerComponentPart<TComponent>
  {
    Task Initialize(TComponent component);
  }
}
