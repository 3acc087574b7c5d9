using BrariVan.Toolbar.Synapse.Server;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.Synapse
{
    /// <summary>
    /// Interface created to enable better testability of the 'SynapseInitializationService' class.
    /// </summary>
    internal interface ISynapseServerSettingsProvider
    {
        /// <summary>
        /// Loads the settings used to start the Synapse server.
        /// </summary>
        Task<ISynapseServerSettings> GetSettings();
    }
}
