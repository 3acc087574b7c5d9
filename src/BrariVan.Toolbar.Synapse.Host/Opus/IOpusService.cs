/*
 * Starts the service asynchronously against a given environment.
 */
using System.Threading.Tasks;

using BrariVan.Synapse.Environment.Environment;

namespace BrariVan.Toolbar.Synapse.Host.Opus
{
    interface IOpusService
    {
        Task Start(IEnvironment environment);
    }
}
