namespace GarlaTro.Magneto.Contracts
{
    using System.Windows;

    /// <summary>
    /// Event which marks change on the window position
    /// </summary>
    public sealed class PositionChangedEvent : BaseSplashEvent, ISplashEvent
    {
        #region Fields

        /// <summary>Position of the window</summary>
        private readonly Point position;

        #endregion

        #region Construction

        /// <summary>Initializes a new instance of the <see cref="PositionChangedEvent" /> class.</summary>
        /// <param name="session">Session to which this event is related</param>
        /// <param name="position">Position of the window</param>
        public PositionChangedEvent(ISplashSession session, Point position)
            : base(session)
        {
            // Point is a value type, so the event keeps its own copy, and later changes to the
            // caller's point do not reach it.
            this.position = position;
        }

        #endregion

        #region Properties

        /// <summary>Gets the position.</summary>
        public Point Position
        {
            get
            {
                return this.position;
            }
        }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public void Accept(ISplashEventVisitor visitor)
        {
            // Double dispatch selects the visitor overload for PositionChangedEvent.
            visitor.Visit(this);
        }

        #endregion
    }
}
