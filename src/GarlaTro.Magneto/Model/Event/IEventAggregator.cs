using System;
using GarlaTro.Magneto.Model.Session;

namespace GarlaTro.Magneto.Model.Event;

/// <summary>
/// Publisher for internal events.
/// </summary>
interface IEventPublisher
{
    /// <summary>
    /// Publish internal event. See also <see cref="ISplashInternalEvent"/>.
    /// </summary>
    void Publish(ISplashInternalEvent internalEvent);
}

/// <summary>
/// Aggregator of all internal events.
/// </summary>
interface IEventsAggregator : IDisposable
{
    /// <summary>
    /// Observable for all internal events within <see cref="ISplashSession"/>.
    /// </summary>
    IObservable<ISplashInternalEvent> InternalEvents { get; }
}
