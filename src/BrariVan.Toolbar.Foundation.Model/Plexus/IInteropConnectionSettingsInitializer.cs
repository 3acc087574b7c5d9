/*
 * Declares async, cancellable setup of connection settings for a toolbar instance id, and a notice
 * that the broker has launched.
 */
using System.Threading.Tasks;
using System.Threading;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IInteropConnectionSettingsInitializer
{
    Task InitializeAsync(UniqueId toolbarInstanceId, CancellationToken cancellationToken);
    void BrokerLaunched();
}
