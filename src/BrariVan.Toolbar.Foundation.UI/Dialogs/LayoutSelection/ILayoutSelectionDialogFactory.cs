/*
 * Shows the layout selection dialog in either restore-session or cut-off form, each awaited for a
 * LayoutSelectionDialogResult, and exposes the active dialog.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection
{
    public interface ILayoutSelectionDialogFactory
    {
        Task<LayoutSelectionDialogResult> ShowRestoreSessionDialog();

        ILayoutSelectionViewModel GetActiveDialog();

        Task<LayoutSelectionDialogResult> ShowCutOffDialog();
    }
}
