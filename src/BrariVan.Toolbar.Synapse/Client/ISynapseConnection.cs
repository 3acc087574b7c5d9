using System.Linq;

using BrariVan;
using GarlaTro.Magneto;

namespace BrariVan.Toolbar.Synapse.Client
{
    /// <summary>
    /// Cache variations of a single synapse connection.
    /// </summary>
    public interface ISynapseConnection
    {
        /// <summary>
        /// Contains base methods from toolbar.
        /// </summary>
        IToolbar1Client Client { get; }

        /// <summary>
        /// Contains settings for synapse.
        /// </summary>
        IMissionControlForAmbassador1Client MagnetoClient { get; }
    }
}
