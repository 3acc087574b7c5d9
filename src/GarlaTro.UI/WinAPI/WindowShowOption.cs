namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Show commands for ShowWindow and for the show state in a window placement.
    /// </summary>
    public enum WindowShowOption
    {
        Normal = 1,
        Minimized = 2,
        Maximize = 3,
        ShowNoActivate = 4,
        Minimize = 6,
        Restore = 9,
    }
}
