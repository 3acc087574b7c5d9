using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    /// <summary>
    /// IsEnabled is here because ShowDialog locks its caller, so callers toggle this flag instead
    /// of showing the main window modally.
    /// </summary>
    public interface IMainWindow : IWindow
    {
        /// <summary>
        /// The enabled property of the <see cref="Window"/>, 
        /// must be used because <see cref="Window.ShowDialog"/> 
        /// invokes a locking mode for the caller.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
