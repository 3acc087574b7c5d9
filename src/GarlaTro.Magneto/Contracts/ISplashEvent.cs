namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Represents a single event emitted during a splash session lifecycle.
/// </summary>
public interface ISplashEvent
{
    /// <summary>
    /// The session this event belongs to.
    /// </summary>
    ISplashSession Session { get; }

    /// <summary>
    /// Accepts a visitor for type-safe event handling.
    /// </summary>
    void Accept(ISplashEventVisitor visitor);
}

/// <summary>
/// Visitor pattern interface for splash events.
/// </summary>
public interface ISplashEventVisitor
{
    /// <summary>
    /// One overload per public session event type; adding an event type requires a new overload
    /// here and in every implementer.
    /// </summary>
    void Visit(ShowCompleteEvent showEvent);
    void Visit(ShowStartEvent showEvent);
    void Visit(OnShutdownEvent onShutdownEvent);
    void Visit(PositionChangedEvent positionChangedEvent);
    void Visit(WindowStateChangedEvent windowStateChangedEvent);
    /// <summary>
    /// Raised when the session is frozen through ISplashSession.Freeze.
    /// </summary>
    void Visit(OnFreezedEvent onFreezedEvent);
}
