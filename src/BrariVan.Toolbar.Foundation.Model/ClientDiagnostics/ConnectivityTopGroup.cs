/*
 * Top of the diagnostics tree: one application entry holding connectivity groups.
 * CheckConnectivity raises CheckStarted, ties CheckCancelled to the token, checks all groups
 * concurrently and raises CheckComplete only when the token was not cancelled, mirroring the
 * per-address events one level up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    class ConnectivityTopGroup : IConnectivityTopGroup
    {
        public event Action CheckStarted = () => { };

        public event Action CheckCancelled = () => { };

        public event Action CheckComplete = () => { };

        public ConnectivityTopGroup(string title, bool hidden, IEnumerable<IConnectivityGroup> connectivityItems)
        {
            Title = title;
            Hidden = hidden;
            ConnectivityGroups = connectivityItems.ToReadOnlyArray();
        }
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
        public IReadOnlyArray<IConnectivityGroup> ConnectivityGroups { get; private set; }

        public async Task CheckConnectivity(ProxySettings proxySettings, CancellationToken cancellationToken)
        {
            // Raised before awaiting, so listeners can show progress immediately.
            CheckStarted();
            // An already cancelled token runs this callback at once, inside the Register call.
            cancellationToken.Register(() =>
            {
                CheckCancelled();
            });
            await TaskHelper.WhenAll(ConnectivityGroups.Select((item) => item.CheckConnectivity(proxySettings, cancellationToken)), cancellationToken);
            // Skipped when the token was cancelled by the time all groups finish.
            if (!cancellationToken.IsCancellationRequested)
            {
                CheckComplete();
            }
        }
    }
}
