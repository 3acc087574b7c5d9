namespace GarlaTro.Magneto.Contracts
{
    /// <summary>
    /// Base type for particular visitors
    /// </summary>
    internal abstract class BaseSplashEventVisitor : ISplashEventVisitor
    {
        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public virtual void Visit(ShowCompleteEvent showEvent)
        {
        }

        /// <inheritdoc/>
        /// <exclude />
        public virtual void Visit(ShowStartEvent showEvent)
        {
        }

        /// <inheritdoc/>
        /// <exclude />
        public virtual void Visit(OnShutdownEvent onShutdownEvent)
        {
        }

        /// <inheritdoc/>
        /// <exclude />
        public virtual void Visit(PositionChangedEvent positionChangedEvent)
        {
        }

        /// <inheritdoc/>
        /// <exclude />
        public virtual void Visit(WindowStateChangedEvent windowStateChangedEvent)
        {
        }

        /// <inheritdoc/>
        /// <exclude />
        public virtual void Visit(OnFreezedEvent onFreezedEvent)
        {
        }

        #endregion
    }
}
