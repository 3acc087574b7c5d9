/*
 * Declares listening, async access to an interop connection, and the currently active connection.
 */
using Plexus;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;

internal interface IBridgeController
{
    Task ListenAsync();
    Task<IInteropConnection> GetInteropConnectionAsync();
    IInteropConnection ActiveInteropConnection { get; }
}
