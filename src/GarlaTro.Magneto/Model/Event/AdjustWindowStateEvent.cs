/*
 * Carries a requested window state through the internal event stream to the matching visitor
 * overload.
 */
using System.Windows;

namespace GarlaTro.Magneto.Model.Event
{
    internal sealed class AdjustWindowStateEvent : ISplashInternalEvent
    {
        public AdjustWindowStateEvent(WindowState windowState)
        {
            this.WindowState = windowState;
        }

        /// <summary>
        /// The setter is public, so a handler can change the state after the event is built.
        /// </summary>
        public WindowState WindowState { get; set; }

        /// <see cref="ISplashInternalEvent.Accept"/>
        public void Accept(ISplashInternalEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
