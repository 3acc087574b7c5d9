namespace GarlaTro.Magneto.Contracts
{
    /// <summary>
    /// Event which marks completion of showing the splash screen
    /// </summary>
    public sealed class ShowCompleteEvent : BaseSplashEvent, ISplashEvent
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="ShowCompleteEvent" /> class.</summary>
        /// <param name="session">Session to which this event is related</param>
        public ShowCompleteEvent(ISplashSession session)
            : base(session)
        {
        }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public void Accept(ISplashEventVisitor visitor)
        {
            // Selects Visit(ShowCompleteEvent); a visitor built on the empty Contracts base
            // ignores the event unless it overrides that method.
            visitor.Visit(this);
        }

        #endregion
    }
}
