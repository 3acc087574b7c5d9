using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI
{
    /// <summary>
    /// The running WPF application as the toolbar's services see it.
    /// </summary>
    public interface IApplication
    {
        event SessionEndingCancelEventHandler SessionEnding;

        IWindow MainWindow { get; set; }

        Dispatcher Dispatcher { get; }

        /// <summary>
        /// The UI thread's scheduler; null until the dispatcher has run its first work item.
        /// </summary>
        TaskScheduler TaskScheduler { get; }

        Task Shutdown(int exitCode = 0);
    }

    /// <summary>
    /// Debug hooks on the application.
    /// </summary>
    public interface IApplicationDebug
    {
        void RaiseLogOff();
    }
}
