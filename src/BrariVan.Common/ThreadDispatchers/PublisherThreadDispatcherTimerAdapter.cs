namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// The implementation of the timer that invokes its tick event in the publisher thread.
    /// </summary>
    internal class PublisherThreadDispatcherTimerAdapter : BaseBackgroundThreadDispatcherTimerAdapter
    { }
}
