using D = System.Diagnostics;
using Common.Logging;
using System;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Model;


namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    /// <summary>
    /// Utility service related to saving and minatining the state of a <see cref="IWindow"/>.
    /// </summary>
    public interface IWindowSettingsService
    {
        /// <summary>
        /// Determines whether the window state is saved to user settings,
        /// such as the window size, position on screen, or to a file.
        /// </summary>
        /// <remarks>A default implementation will synchronize Size and Position named constants.  Other services may override this behavior.</remarks>
        /// <param name="window">The window interface being attached.</param>
        /// <param name="saveKey">The key to which window state is saved.</param>
        /// <param name="options">The window state to save.</param>
        /// <returns>
        /// True if attachment was successful; Otherwise, false.
        /// </returns>
        Task<bool> Attach(IWindow window, string saveKey, WindowSaveOptions options);
    }

    /// <summary>
    /// Specifies which window state properties to save.
    /// </summary>
    [Flags]
    public enum WindowSaveOptions
    {
        /// <summary>
        /// No window state will persist, e.g. the window position, the size.
        /// </summary>
        None = 0,
        /// <summary>
        /// Will save the Size property only.
        /// </summary>
        Size = 1,
        /// <summary>
        /// Will save the Top and Left properties of the window.
        /// </summary>
        Position = 2,
    }
}
