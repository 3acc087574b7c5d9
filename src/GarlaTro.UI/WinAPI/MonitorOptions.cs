namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Options for the MonitorFromWindow function.
    /// </summary>
    public enum MonitorOptions : uint
    {
        /// <summary>
        /// Returns NULL.
        /// </summary>
        DefaultToNull = 0x00000000,

        /// <summary>
        /// Returns a handle to the primary display monitor.
        /// </summary>
        DefaultToPrimary = 0x00000001,

        /// <summary>
        /// Returns a handle to the display monitor that is nearest to the window.
        /// </summary>
        DefaultToNearest = 0x00000002
    }
}
