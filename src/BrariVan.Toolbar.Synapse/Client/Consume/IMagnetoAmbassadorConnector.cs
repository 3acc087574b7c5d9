using System.Collections.Concurrent;
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// The MagnetoAmbassadorConnector can be used by remote ambassadors to advertise
    /// themselves to the Magneto coordinator on the host machine.
    /// </summary>
    public interface IMagnetoAmbassadorConnector
    {
        /// <summary>
        /// Used by remote bundle ambassadors to identify themselves as available to be
        /// targeted by Magneto commands.
        /// </summary>
        /// <param name="bundleInstanceId">The related bundle instance identifier.</param>
        /// <param name="ambassadorConsumer">The ambassador consumer.</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        Task<IMagnetoAmbassadorProxy> ConnectToBundleAmbassador(string bundleInstanceId, IMagnetoAmbassadorConsumer ambassadorConsumer);
    }
}
