using System.Windows;

namespace GarlaTro.Magneto.Model.Event
{
    /// <summary>
    ///     A calculations of the window size is presented at this event.
    /// </summary>
    internal sealed class AdjustSizeEvent : ISplashInternalEvent
    {
        /// <summary>
        /// The size is stored as given, without a range check.
        /// </summary>
        public AdjustSizeEvent(Size size)
        {
            this.Size = size;
        }

        /// <summary>
        ///     A window size to apply.
        /// </summary>
        public Size Size { get; private set; }

        /// <see cref="ISplashInternalEvent.Accept"/>
        public void Accept(ISplashInternalEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
