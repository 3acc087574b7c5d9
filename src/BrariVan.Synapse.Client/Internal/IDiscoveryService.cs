/*
 * Finds remote actions and returns proxies for them, either typed proxies of T or untyped proxies
 * matching a query. The SingleServerSingleInstance mode is the default unless a mode or options
 * are given. SynapseClient forwards its Discover calls here.
 */
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Internal
{
    internal interface IDiscoveryService
    {
        Task<T[]> Discover<T>(DiscoveryMode discoveryMode = DiscoveryMode.SingleServerSingleInstance)
            where T : class, IActionProxyBase, IStrongTypedActionProxy;

        Task<T[]> Discover<T>(DiscoveryOptions discoveryOptions)
            where T : class, IActionProxyBase, IStrongTypedActionProxy;

        Task<IActionProxyBase[]> Discover(
            DiscoveryQuery query,
            DiscoveryMode discoveryMode = DiscoveryMode.SingleServerSingleInstance);

        Task<IActionProxyBase[]> Discover(
            DiscoveryQuery query,
            DiscoveryOptions discoveryOptions);
    }
}
