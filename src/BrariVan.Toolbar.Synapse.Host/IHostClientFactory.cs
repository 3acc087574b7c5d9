/*
 * Asynchronously creates an IHost1Client.
 */
using System.Threading.Tasks;

using BrariVan.Synapse;

namespace BrariVan.Toolbar.Synapse.Host
{
    interface IHostClientFactory
    {
        Task<IHost1Client> Create();
    }
}
