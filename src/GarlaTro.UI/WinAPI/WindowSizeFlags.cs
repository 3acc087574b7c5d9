namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// The kind of resize a window reports in the wParam of WM_SIZE.
    /// </summary>
    public enum WindowSizeFlags
    {
        SIZE_RESTORED = 0,
        SIZE_MINIMIZED = 1,
        SIZE_MAXIMIZED = 2,
        SIZE_MAXSHOW = 3,
        SIZE_MAXHIDE = 4
    }
}
