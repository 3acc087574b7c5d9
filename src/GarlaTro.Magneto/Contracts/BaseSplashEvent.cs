namespace GarlaTro.Magneto.Contracts
{
    /// <summary>
    /// Represents base type for there event types
    /// </summary>
    public abstract class BaseSplashEvent
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="BaseSplashEvent" /> class.</summary>
        /// <param name="session">The session.</param>
        protected BaseSplashEvent(ISplashSession session)
        {
            // Stored as given without a check; every event type passes its session through this
            // constructor.
            this.Session = session;
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        /// <exclude />
        public ISplashSession Session { get; private set; }

        #endregion
    }
}
