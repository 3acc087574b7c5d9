using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Provider interface for MIS service
    /// </summary>
    public interface IMisServiceProvider
    {
        /// <summary>
        /// Books the Mis event.
        /// </summary>
        /// <param name="misEvent">The Mis event.</param>
        Task BookMisEvent(MisEventDto misEvent);
    }
}
