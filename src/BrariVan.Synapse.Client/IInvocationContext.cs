namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Context object per action execution, containing information about the message's originator
    /// </summary>
    public interface IInvocationContext
    {
        /// <summary>
        ///     Reference to the originating application that has invoked the action which is called by every action-proxies.
        /// </summary>
        ApplicationInstanceReference Originator { get; }
    }
}
