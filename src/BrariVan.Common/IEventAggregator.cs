namespace BrariVan.Common
{
    /// <summary>
    /// Gives the one instance of each event type, so publishers and subscribers meet without
    /// knowing each other.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// The thread a subscriber of a <see cref="CompositePresentationEvent{TPayload}"/> is called on.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>The publisher's thread.</summary>
        PublisherThread,

        /// <summary>The UI thread.</summary>
        UIThread,

        /// <summary>A background thread.</summary>
        BackgroundThread,
    }
}
