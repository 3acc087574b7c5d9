/*
 * Declares opening an interop connection asynchronously.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;

internal interface IInteropConnectionFactory
{
    Task<IInteropConnection> OpenConnectionAsync();
}
