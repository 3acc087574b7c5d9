using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    /// <summary>
    /// This service is responsible for showing main window
    /// </summary>
    public interface IMainWindowService
    {
        /// <summary>
        /// This method initializes the sidebar without showing the main window.
        /// The main window is initialized deactivated.
        /// </summary>
        Task InitializeDeactivated();
        /// <summary>
        /// This method initializes the sidebar and shows the main window.
        /// </summary>
        Task Initialize();
        /// <summary>
        /// When minimized is true, the window is shown in its minimized state.
        /// </summary>
        Task ShowMainWindow(bool minimized = false);

        bool IsMainWindowEnabled { get; set; }
    }
}
