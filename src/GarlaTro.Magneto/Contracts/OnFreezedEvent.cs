namespace GarlaTro.Magneto.Contracts
{
    /// <summary>
    /// Event which marks freeze of the splash screen
    /// </summary>
    public sealed class OnFreezedEvent : BaseSplashEvent, ISplashEvent
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="OnFreezedEvent"/> class.</summary>
        /// <param name="session">Session to which this event is related</param>
        public OnFreezedEvent(ISplashSession session)
            : base(session)
        {
        }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public void Accept(ISplashEventVisitor visitor)
        {
            // Selects Visit(OnFreezedEvent); a visitor built on the empty Contracts base ignores
            // the event unless it overrides that method.
            visitor.Visit(this);
        }

        #endregion
    }
}
