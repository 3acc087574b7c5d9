namespace GarlaTro.UI.WinAPI
{
    using System;

    /// <summary>
    /// Flags of a window placement; callers copy them through without naming any.
    /// </summary>
    [Flags]
    public enum WindowPlacementFlags
    {
        None = 0,
    }
}
