namespace GarlaTro.UI.WinAPI
{
    using System;

    /// <summary>
    /// Available options for DuplicateHandle method
    /// </summary>
    [Flags]
    public enum DuplicateOptions : uint
    {
        /// <summary>
        /// Bit flags that can be combined, e.g. CLOSE_SOURCE | SAME_ACCESS = 0x3.
        /// </summary>
        CLOSE_SOURCE = 0x00000001,
        SAME_ACCESS = 0x00000002
    }
}
