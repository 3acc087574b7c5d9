/*
 * Creates the system requirements dialog state from the requirement records, the app name and a
 * severity level.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SystemRequirementsDialog;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.Services.SystemInformation
{
    public interface ISystemRequirementsDialogViewModelFactory
    {
        ISystemRequirementsDialogViewModel Create(IEnumerable<ISystemRequirementDto> requirements, string appName, SystemRequirementSeverity severity);
    }
}
