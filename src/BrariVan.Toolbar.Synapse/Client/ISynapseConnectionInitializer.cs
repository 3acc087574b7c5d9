using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client
{
    /// <summary>
    /// Creates a new synapse connection.
    /// </summary>
    public interface ISynapseConnectionInitializer
    {
        /// <summary>
        /// Initializes the synapse connection.
        /// </summary>
        ///<param name="endpoint">The endpoint to connect to.</param>
        Task Initialize(string endpoint);
    }
}
