namespace GarlaTro.Magneto.Contracts
{
    using System.Windows;

    /// <summary>
    /// Event which marks change of the window state
    /// </summary>
    public sealed class WindowStateChangedEvent : BaseSplashEvent, ISplashEvent
    {
        #region Fields

        /// <summary>New window state</summary>
        private readonly WindowState windowState;

        #endregion

        #region Construction

        /// <summary>Initializes a new instance of the <see cref="WindowStateChangedEvent" /> class.</summary>
        /// <param name="session">Session to which this event is related</param>
        /// <param name="windowState">The window state.</param>
        public WindowStateChangedEvent(ISplashSession session, WindowState windowState)
            : base(session)
        {
            // WindowState is an enum, so the value is copied and fixed for the life of the event.
            this.windowState = windowState;
        }

        #endregion

        #region Properties

        /// <summary>Gets the new window state.</summary>
        public WindowState WindowState
        {
            get
            {
                return this.windowState;
            }
        }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public void Accept(ISplashEventVisitor visitor)
        {
            // Double dispatch selects the visitor overload for WindowStateChangedEvent.
            visitor.Visit(this);
        }

        #endregion
    }
}
