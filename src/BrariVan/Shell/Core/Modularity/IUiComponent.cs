using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Core.Modularity
{
    /// <summary>
    /// A visual component built by a UI factory: a controller (keys, region, destruction) whose
    /// further controllers are reached through <see cref="IControllerProvider.TryGetController{TController}"/>.
    /// </summary>
    public interface IUiComponent : IController, IControllerProvider
    {
    }
}
