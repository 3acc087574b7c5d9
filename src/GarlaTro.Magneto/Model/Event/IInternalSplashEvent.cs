using System.Windows;
using GarlaTro.Magneto.Model.Session;
using GarlaTro.Magneto.Model.Stage;

namespace GarlaTro.Magneto.Model.Event;

/// <summary>
/// Internal splash session event interface. Uses visitor pattern to be processed.
/// </summary>
interface ISplashInternalEvent
{
    /// <summary>
    /// Visitor pattern acceptor method.
    /// </summary>
    /// <param name="visitor">Event visitor.</param>
    void Accept (ISplashInternalEventVisitor visitor);
}

/// <summary>
/// Internal splash session event visitor.
/// </summary>
interface ISplashInternalEventVisitor
{
    /// <summary>
    /// Handler for <see cref="SplashSession.AdjustSizeAndPosition(Rect)"/>.
    /// </summary>
    void Visit (AdjustSizeAndPositionEvent splashEvent);

    /// <summary>
    /// Each ISplashSession adjust call maps to its own internal event type, so a visitor handles
    /// position, size and both separately.
    /// </summary>
    void Visit(AdjustPositionEvent splashEvent);
    void Visit(AdjustSizeEvent splashEvent);
    void Visit(AdjustWindowStateEvent splashEvent);
    /// <summary>
    /// Covers a stage change; per-stage progress arrives separately as UpdateStageEvent.
    /// </summary>
    void Visit (StageChangeEvent splashEvent);
    /// <summary>
    /// Internal shutdown, distinct from the public OnShutdownEvent raised to the host.
    /// </summary>
    void Visit(OnInternalShutdownEvent shutdownEventEvent);

    void Visit(UpdateStageEvent updateEvent);
}
