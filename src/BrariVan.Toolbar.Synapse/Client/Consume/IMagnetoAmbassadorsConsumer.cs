using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// Facilitates the access to Magneto ambassador consumer instances.
    /// </summary>
    internal interface IMagnetoAmbassadorsConsumer
    {
        /// <summary>
        /// Attempts to retrieve the ambassador consumer.
        /// </summary>
        /// <param name="invocationContextOriginator">The originator of the method invocation.</param>
        /// <param name="consumer">Output parameter which in case of a successful operaion holds the consumer instance.</param>
        /// <returns><c>True</c> when an ambassador consumer instance was found; otherwise <c>false</c>.</returns>
        bool TryGetMagnetoAmbassadorConsumer(ApplicationInstanceReference invocationContextOriginator, out IMagnetoAmbassadorConsumer? consumer);

        /// <summary>
        /// Attempts to add the ambassador consumer for the related bundle.
        /// </summary>
        /// <param name="invocationContextOriginator">The originator of the method invocation.</param>
        /// <param name="bundleInstanceId">The bundle instance identifier;</param>
        /// <returns><c>True</c> when the ambassador consumer instance was added; otherwise <c>false</c>.</returns>
        bool TryAddConnectedAmbassador(ApplicationInstanceReference invocationContextOriginator, string bundleInstanceId);
    }
}
