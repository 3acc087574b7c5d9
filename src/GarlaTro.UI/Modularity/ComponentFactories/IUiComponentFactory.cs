/*
 * IsApplicable tells whether a factory handles a given context. For such contexts the factory
 * gives the component key and creates the component asynchronously, and GetComponentLayoutAsync
 * reads back a component's layout state.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using System.Threading.Tasks;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public interface IUiComponentFactory
    {
        bool IsApplicable(ComponentContext context);

        UiKey GetComponentKey(ComponentContext context);

        Task<IUiComponent> CreateAsync(ComponentContext context);

        Task<ComponentState> GetComponentLayoutAsync(IUiComponent component);
    }
}
