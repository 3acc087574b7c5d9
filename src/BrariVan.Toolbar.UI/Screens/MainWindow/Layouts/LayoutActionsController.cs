/*
 * Turns layout actions into workspace manager requests. Each request runs inside a correlation-id
 * logging context whose text names the method and, where there is one, the layout id. Switching
 * and deleting first ask the layout provider for the current layout. They stop with a warning when
 * the target is that layout, so the manager never gets a switch to, or a delete of, the active
 * layout from here. The other actions pass straight through, and a switch to a new layout is
 * requested with UiKey.Empty as the id.
 */
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    [ManualRegistration]
    class LayoutActionsController : ILayoutActionsController
    {
        /// <summary>
        /// Read only to learn which layout is current; every change goes through the workspace
        /// manager.
        /// </summary>
        readonly ILayoutProvider _layoutProvider;
        readonly IWorkspaceManager _workspaceManager;

        public LayoutActionsController(ILayoutProvider layoutProvider, IWorkspaceManager workspaceManager)
        {
            _layoutProvider = layoutProvider;
            _workspaceManager = workspaceManager;
        }

        public void SwitchLayout(UiKey layoutId)
        {
            // The using block keeps the correlation context open across both the current-layout
            // lookup and the manager request. It also disposes the context on every exit,
            // including the early return.
            using (LogContextExtensions.CreateCorrelationIdContext($"LayoutActionsController.SwitchLayout, layoutId={layoutId}"))
            {
                var currentLayout = _layoutProvider.GetCurrentLayout();

                // Example: with layout A current, SwitchLayout(A) logs a warning and returns
                // without calling the manager, while SwitchLayout(B) requests the switch.
                if (currentLayout.Id == layoutId)
                {
                    Log.Warn($"Trying to switch to current layout");
                    return;
                }

                _workspaceManager.RequestLayoutSwitch(layoutId);
            }
        }

        public void SwitchToNewLayout()
        {
            using (LogContextExtensions.CreateCorrelationIdContext("LayoutActionsController.SwitchToNewLayout"))
            {
                _workspaceManager.RequestLayoutSwitch(UiKey.Empty);
            }
        }

        public void SaveCurrentLayout()
        {
            using (LogContextExtensions.CreateCorrelationIdContext("LayoutActionsController.SaveCurrentLayout"))
            {
                _workspaceManager.SaveWorkspace();
            }
        }

        public void SaveLayoutAs(UiKey layoutId)
        {
            using (LogContextExtensions.CreateCorrelationIdContext($"LayoutActionsController.SaveLayoutAs, layoutId={layoutId}"))
            {
                _workspaceManager.RequestLayoutSaveAs(layoutId);
            }
        }

        public void RenameLayout(UiKey layoutId)
        {
            using (LogContextExtensions.CreateCorrelationIdContext($"LayoutActionsController.RenameLayout, layoutId={layoutId}"))
            {
                _workspaceManager.RequestLayoutRename(layoutId);
            }
        }

        public void ShareLayout(UiKey layoutId)
        {
            using (LogContextExtensions.CreateCorrelationIdContext($"LayoutActionsController.ShareLayout, layoutId={layoutId}"))
            {
                _workspaceManager.ShareLayout(layoutId);
            }
        }

        public void DeleteLayout(UiKey layoutId)
        {
            using (LogContextExtensions.CreateCorrelationIdContext($"LayoutActionsController.DeleteLayout, layoutId={layoutId}"))
            {
                var currentLayout = _layoutProvider.GetCurrentLayout();

                // This is the same guard as in SwitchLayout, so the active layout is never passed
                // to RequestLayoutDelete.
                if (currentLayout.Id == layoutId)
                {
                    Log.Warn($"Trying to delete current layout");
                    return;
                }

                _workspaceManager.RequestLayoutDelete(layoutId);
            }
        }

        public void ReloadLayout()
        {
            using (LogContextExtensions.CreateCorrelationIdContext("LayoutActionsController.ReloadLayout"))
            {
                _workspaceManager.RequestLayoutReload();
            }
        }

        /// <summary>
        /// The logger is shared by all instances. As a static field it is initialized before any
        /// instance method runs, even though it is declared last.
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger<LayoutActionsController>();
    }
}
