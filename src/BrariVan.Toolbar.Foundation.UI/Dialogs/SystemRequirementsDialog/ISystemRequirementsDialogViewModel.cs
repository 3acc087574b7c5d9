/*
 * Describes the system requirements dialog: a sequence of requirement records, plus commands that
 * close the dialog and open further information.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using System.Collections.Generic;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SystemRequirementsDialog
{
    public interface ISystemRequirementsDialogViewModel : IDialogViewModel
    {
        IEnumerable<ISystemRequirementDto> Requirements { get; }

        ICommand CloseCommand { get; }

        ICommand OpenLearnMoreCommand { get; }
    }
}
