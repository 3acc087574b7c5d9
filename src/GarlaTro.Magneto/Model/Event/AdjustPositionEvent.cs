/*
 * Carries a requested window point through the internal event stream; Accept hands it to the
 * visitor's overload for this type.
 */
using System.Windows;

namespace GarlaTro.Magneto.Model.Event
{
    internal sealed class AdjustPositionEvent : ISplashInternalEvent
    {
        public AdjustPositionEvent(Point point)
        {
            this.Point = point;
        }

        public Point Point { get; private set; }

        public void Accept(ISplashInternalEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
