/*
 * Asynchronously builds placeholder content for a component, one kind for a faulted state and
 * another to show while waiting.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public interface IContentPlaceholderFactory
    {
        Task<object> CreateFaultedContentAsync(ComponentContext context, IUiComponent component);

        Task<object> CreateWaitingContentAsync(ComponentContext context, IUiComponent component);
    }
}
