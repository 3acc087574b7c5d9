using System;
using System.Threading;
using System.Threading.Tasks;


namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    /// <summary>
    /// Utility service related to general window operations and manipulations.
    /// </summary>
    public interface IWindowService
    {
        /// <summary>
        /// Hides the window and initializes interior elements on a different thread.  After initialization, 
        /// this window is shown.  If it takes longer than a specified time for the initialization 
        /// to complete, the window may be made visible by the service.
        /// </summary> 
        /// <typeparam name="T">The type of window being managed.</typeparam>
        /// <param name="window">The window to initialize.</param> 
        /// <param name="initializationFunc">An initialization function for the window.</param>
        /// <param name="timeout">A timeout for the initialization function.</param> 
        /// <param name="cancellationToken">A cancellation token for the initialization function.</param> 
        /// <returns>A task that may complete before window initialization depeding on the timeout, etc.</returns>
        Task HideAndInitialize<T>(T window, Func<T, Task> initializationFunc, TimeSpan timeout, CancellationToken cancellationToken = default)
            where T : IWindow;
    }
}
