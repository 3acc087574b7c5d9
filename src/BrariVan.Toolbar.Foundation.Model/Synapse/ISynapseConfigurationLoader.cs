/*
 * Awaitable contract that loads Synapse configuration, taking no arguments.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Synapse
{
    public interface ISynapseConfigurationLoader
    {
        Task Load();
    }    
}
