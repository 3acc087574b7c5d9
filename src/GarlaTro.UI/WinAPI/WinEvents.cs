namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Win event identifiers passed to and from SetWinEventHook; callers pass them through without
    /// naming any.
    /// </summary>
    public enum WinEvents : uint
    {
    }
}
