using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Synapse.Server
{
    /// <summary>
    /// Launcher for Synapse Server, making it available to all applications registered with ToolBar.
    /// </summary>
    public interface ISynapseServerLauncher
    {
        /// <summary>
        /// Runs the specified proceess ID.
        /// </summary>
        /// <param name="serverSettings">The server settings.</param>
        Task<IProcess> Run(ISynapseServerSettings serverSettings);
    }
}
