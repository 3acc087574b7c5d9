/*
 * Handles the request to confirm closing the toolbar by asking the workspace manager to exit the
 * workspace with false as its argument, and returns that boolean answer unchanged.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.UI.Services.SessionExpiry;
using Newtonsoft.Json;
using Plexus.Interop;


namespace BrariVan.Toolbar.UI.Screens.ConfirmationOnCloseToolbar
{
    [ManualRegistration]
    internal class ConfirmationOnToolbarShutdownDialogFactory : IConfirmationOnToolbarShutdownDialogFactory
    {
        /// <summary>
        /// Lazy, so the workspace manager is resolved when the first confirmation is requested
        /// rather than when this factory is built.
        /// </summary>
        private readonly Lazy<IWorkspaceManager> _workspaceManager;

        public ConfirmationOnToolbarShutdownDialogFactory(
            Lazy<IWorkspaceManager> workspaceManager
        )
        {
            _workspaceManager = workspaceManager;
        }

        public async Task<bool> ShowCloseConfirmationDialog()
        {

            // No dialog is built here; the workspace manager's result is the confirmation outcome.
            var result = await _workspaceManager.Value.ExitWorkspace(false);

            return result;
        }
    }
}
