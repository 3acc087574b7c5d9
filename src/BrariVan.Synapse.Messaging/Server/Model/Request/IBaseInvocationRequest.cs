namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    /// <summary>
    /// A call of an action (one-off or streaming) with its invocation metadata.
    /// </summary>
    internal interface IBaseInvocationRequest : ITransit, IInvocationMetadata
    {
    }
}
