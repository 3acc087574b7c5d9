/*
 * Holds a titled, optionally hidden set of endpoints and checks them together. CheckConnectivity
 * starts every item's check with the same proxy settings and token and waits for all of them
 * through TaskHelper.WhenAll; results are kept on each address, not on the group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    class ConnectivityGroup : IConnectivityGroup
    {
        /// <summary>
        /// Title of this connectivity group.
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// True if this group is hidden. 
        /// </summary>
        public bool Hidden { get; private set; }
        /// <summary>
        /// List of connectivity items.
        /// </summary>
        public IReadOnlyArray<IConnectivityAddress> ConnectivityItems { get; private set; }

        public ConnectivityGroup(string title, bool hidden, IEnumerable<IConnectivityAddress> connectivityItems)
        {
            Title = title;
            Hidden = hidden;
            // Stored as a read-only array; the group does not change it after construction.
            ConnectivityItems = connectivityItems.ToReadOnlyArray();
        }

        public async Task CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken)
        {
            // Item checks run concurrently, and the group raises no events of its own.
            await TaskHelper.WhenAll(ConnectivityItems.Select((item) => item.CheckConnectivity(proxySettings, cancellationToken)), cancellationToken);
        }
    }
}
