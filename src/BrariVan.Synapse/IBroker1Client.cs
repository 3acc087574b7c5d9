namespace BrariVan.Synapse
{
    /// <summary>
    /// Client of the broker service (application reference <c>BrariVan.Synapse.Broker.1</c>); the
    /// service offers no actions to call, so the client adds none to ISynapseClient.
    /// </summary>
    public interface IBroker1Client : BrariVan.Synapse.Client.ISynapseClient, System.IDisposable
    {
    }
}
