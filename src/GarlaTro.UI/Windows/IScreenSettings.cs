using System;

namespace GarlaTro.UI.Windows
{
    using System.Windows;

    /// <summary>
    /// Provides information about screens and their working areas.
    /// </summary>
    internal interface IScreenSettings
    {
        /// <summary>
        /// Fires when someone changes something about screen settings.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Gets virtual screen bounds.
        /// </summary>
        /// <returns>
        /// A bounds <see cref="Rect"/> instance.
        /// </returns>
        Rect GetVirtualScreenBounds();

        /// <summary>
        /// Gets primary screen working area.
        /// </summary>
        /// <returns>
        /// <see cref="Rect"/> instance. value.
        /// </returns>
        Rect GetPrimaryScreenWorkingArea();

        /// <summary>
        /// Gets the working area of the display monitor that is nearest to a specified point
        /// </summary>
        /// <param name="point">
        /// The specified point.
        /// </param>
        /// <returns>
        /// A working area <see cref="Rect"/> value.
        /// </returns>
        Rect GetScreenWorkingAreaFromPoint(Point point);

        /// <summary>
        /// Gets the working area of the display monitor that is nearest to an <see cref="IntPtr"/> instance.
        /// </summary>
        /// <param name="windowHandle">
        /// A <see cref="IntPtr"/> instance.
        /// </param>
        /// <returns>
        /// A <see cref="Rect"/> virtual screen from specific <see cref="IntPtr"/> instance.
        /// </returns>
        Rect GetScreenWorkingAreaFromWindow(IntPtr windowHandle);

        /// <summary>
        /// Gets the bounds of all screens.
        /// </summary>
        /// <returns>
        /// An array of screen <see cref="Rect"/> values.
        /// </returns>
        Rect[] GetScreens();
    }
}
