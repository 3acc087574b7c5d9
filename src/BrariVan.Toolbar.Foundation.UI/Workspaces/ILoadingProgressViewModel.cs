using System;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    /// <summary>
    /// Percentage only has meaning when IsInfinite is false.
    /// </summary>
    internal interface ILoadingProgressViewModel : ISplashScreenProgressTracker
    {
        string Title { get; set; }

        ImageSource Icon { get; set; }

        /// Is the progress indeterminate or not
        bool IsInfinite { get; }

        /// <summary>
        /// Gets the notification text
        /// </summary>
        string NotificationText { get; }

        /// <summary>
        /// Progress bar percentage
        /// </summary>
        int Percentage { get; }

        /// <summary>
        /// Gets the hint button text
        /// </summary>
        string HintButtonText { get; }

        /// <summary>
        /// Gets the hint button command
        /// </summary>
        ICommand HintButtonCommand { get; }

        /// <summary>
        /// Close is raised for the owner to take the screen down, so handlers must be detached to
        /// avoid keeping the view model alive.
        /// </summary>
        event Action Close;

        /// <summary>
        /// SetWindowContext gives the screen the window context it acts on, and must be called
        /// before anything on the screen needs that window.
        /// </summary>
        void SetWindowContext(IWindowContextReference windowContext);
    }
}
