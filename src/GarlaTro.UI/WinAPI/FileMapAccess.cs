namespace GarlaTro.UI.WinAPI
{
    using System;

    /// <summary>
    /// Available access modes for memory mapped files.
    /// </summary>
    [Flags]
    public enum FileMapAccess : uint
    {
        FileMapCopy = 0x0001,
        FileMapWrite = 0x0002,
        FileMapRead = 0x0004,
        /// <summary>
        /// 0x1f includes the Copy, Write and Read bits (0x1, 0x2, 0x4) but not Execute (0x20).
        /// </summary>
        FileMapAllAccess = 0x001f,
        FileMapExecute = 0x0020
    }
}
