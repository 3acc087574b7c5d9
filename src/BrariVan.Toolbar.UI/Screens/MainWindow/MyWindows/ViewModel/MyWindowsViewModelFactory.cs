/*
 * Builds a new MyWindowsViewModel on each Create call, handing it the stream provider and
 * workspace manager received at construction. Each instance therefore opens its own stream
 * subscription.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel
{
    [ManualRegistration]
    public class MyWindowsViewModelFactory : IMyWindowsViewModelFactory
    {
        private readonly IPerWindowLayoutStreamProvider _perWindowLayoutStreamProvider;
        private readonly IWorkspaceManager _workspaceManager;

        public MyWindowsViewModelFactory(IPerWindowLayoutStreamProvider perWindowLayoutStreamProvider, IWorkspaceManager workspaceManager)
        {
            _perWindowLayoutStreamProvider = perWindowLayoutStreamProvider;
            _workspaceManager = workspaceManager;
        }
        /// <summary>
        /// The returned view model stays subscribed to the layout stream until its Dispose runs, so
        /// the caller owns that cleanup.
        /// </summary>
        public IMyWindowsViewModel Create()
        {
            return new MyWindowsViewModel(_perWindowLayoutStreamProvider, _workspaceManager);
        }
    }
}
