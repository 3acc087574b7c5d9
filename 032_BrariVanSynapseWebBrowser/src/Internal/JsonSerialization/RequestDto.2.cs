namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    /// <summary>
    /// Common base so that request types can be handled through a shared request id.
    /// </summary>
    internal abstract class RequestDto
    {
        public abstract string RequestId { get; set; }
    }
}
