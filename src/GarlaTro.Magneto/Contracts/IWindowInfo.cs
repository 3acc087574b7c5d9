using System.Windows;

namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Information about the hosting window.
/// </summary>
public interface IWindowInfo
{
    /// <summary>
    /// Rect of the current window size, location and <see cref="WindowState.Normal"/>.
    /// </summary>
    Rect WindowRect { get; }

    /// <summary>
    /// Window state - <see cref="WindowState.Normal"/>, <see cref="WindowState.Minimized"/> or
    /// <see cref="WindowState.Maximized"/>.
    /// </summary>
    WindowState WindowState { get; }
}
