namespace Xceed.Wpf.AvalonDock.Controls
{
    /// <summary>
    /// Marks a window that is drawn see-through over another (the remote tabs host's HWND overlay);
    /// nothing reads members through it.
    /// </summary>
    public interface ITransparentWindow
    {
    }
}
