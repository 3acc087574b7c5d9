namespace BrariVan.Shell.Contracts
{
    /// <summary>
    /// Enum describing how to size a window.
    /// </summary>
    public enum SizingMode
    {
        /// <summary>
        /// The window should use SizeToContent to set its size.
        /// </summary>
        SizeToContent,

        /// <summary>
        /// The window should allow height to be set, width will be used as set during creation.
        /// </summary>
        ManualVertically,

        /// <summary>
        /// The window should allow width to be set, height will be used as set during creation.
        /// </summary>
        ManualHorizontally,

        /// <summary>
        /// The window should allow Width and Height to be set.
        /// </summary>
        Manual
    }
}
