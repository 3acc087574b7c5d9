/*
 * Asynchronous step that runs against a newly created component together with its creation
 * context.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public interface IPostCreateComponentStep
    {
        Task ExecuteAsync(ComponentContext context, IUiComponent component);
    }
}
