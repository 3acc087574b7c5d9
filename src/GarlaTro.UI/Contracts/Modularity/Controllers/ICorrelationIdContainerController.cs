/*
 * Exposes a read-only correlation key that a controller carries for its component.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    public interface ICorrelationIdContainerController
    {
        UiKey CorrelationId { get; }
    }
}
