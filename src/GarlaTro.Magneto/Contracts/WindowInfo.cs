namespace GarlaTro.Magneto.Contracts
{
    using System.Windows;

    /// <summary>
    /// Represents window parameters
    /// </summary>
    public sealed class WindowInfo : IWindowInfo
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="WindowInfo" /> class.</summary>
        /// <param name="rect">Window position and size</param>
        /// <param name="windowState">State of the window</param>
        public WindowInfo(Rect rect, WindowState windowState)
        {
            // Rect and WindowState are value types, so this instance is unaffected by later
            // changes to the caller's values.
            this.WindowRect = rect;
            this.WindowState = windowState;
        }

        #endregion

        #region Properties

        /// <inheritdoc/>
        /// <exclude />
        public Rect WindowRect { get; private set; }

        /// <inheritdoc/>
        /// <exclude />
        public WindowState WindowState { get; private set; }

        #endregion

        #region Instance methods

        /// <inheritdoc/>
        /// <exclude />
        public override string ToString()
        {
            // Doubled braces print literal braces around the rectangle and the state.
            return string.Format("Rect: {{{0}}}, window target state: {{{1}}}", this.WindowRect, this.WindowState);
        }

        #endregion
    }
}
