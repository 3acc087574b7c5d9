/*
 * Receives asynchronous notifications as components are added to, initialized in and removed from
 * a container region.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
  using BrariVan.Shell.Core.Modularity;
  using System.Threading.Tasks;

  public interface IContainerRegionObserver
  {
    Task OnComponentAdded(IUiComponent uiComponent);

    Task OnComponentInitialized(IUiComponent uiComponent);

    Task OnComponentRemoved(IUiComponent uiComponent);
  }
}
