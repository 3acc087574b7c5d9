/*
 * Creates system-requirements dialog view models by passing the requirement list, app name and
 * severity straight to the view model constructor, with no checks and no stored state, so each
 * call returns a new instance.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SystemRequirementsDialog;

namespace BrariVan.Toolbar.Foundation.UI.Services.SystemInformation
{
    internal class SystemRequirementsDialogViewModelFactory : ISystemRequirementsDialogViewModelFactory
    {
        public ISystemRequirementsDialogViewModel Create(
            IEnumerable<ISystemRequirementDto> requirements, string appName, SystemRequirementSeverity severity)
        {
            return new SystemRequirementsDialogViewModel(requirements, appName, severity);
        }
    }
}
