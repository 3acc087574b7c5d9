namespace GarlaTro.Magneto.Contracts
{
    /// <summary>
    /// Event which marks shutdown of the splash screen
    /// </summary>
    public sealed class OnShutdownEvent : BaseSplashEvent, ISplashEvent
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="OnShutdownEvent"/> class.</summary>
        /// <param name="session">Session to which this event is related</param>
        public OnShutdownEvent(ISplashSession session)
            : base(session)
        {
        }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public void Accept(ISplashEventVisitor visitor)
        {
            // Selects Visit(OnShutdownEvent); a visitor built on the empty Contracts base ignores
            // the event unless it overrides that method.
            visitor.Visit(this);
        }

        #endregion
    }
}
