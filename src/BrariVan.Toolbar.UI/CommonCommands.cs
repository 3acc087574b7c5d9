using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.UI
{
    /// <summary>
    /// CommonCommands provides a set of commands that can be used across a variety of applications
    /// </summary>
    public static class CommonCommands
    {
        /// <summary>
        /// Each command takes the target as its command parameter.
        /// </summary>
        public static readonly ICommand CloseWindowCommand = new ActionCommand<Window>(
            window => window.Close());

        public static readonly ICommand MinimizeWindowCommand = new ActionCommand<Window>(
            window => window.WindowState = WindowState.Minimized);

        public static readonly ICommand ClosePopupCommand = new ActionCommand<Popup>(
            popup => popup.IsOpen=false);
    }
}
