using System.Windows;

namespace GarlaTro.Magneto.Model.Event
{
    /// <summary>
    ///     A calculation of the window size and position is presented at this event.
    /// </summary>
    internal sealed class AdjustSizeAndPositionEvent : ISplashInternalEvent
    {
        /// <summary>
        /// The rect is stored as given.
        /// </summary>
        public AdjustSizeAndPositionEvent(Rect rect)
        {
            this.Rect = rect;
        }

        /// <summary>
        ///     A window rectangle combining window size and position.
        /// </summary>
        public Rect Rect { get; private set; }

        /// <see cref="ISplashInternalEvent.Accept"/>
        public void Accept(ISplashInternalEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
