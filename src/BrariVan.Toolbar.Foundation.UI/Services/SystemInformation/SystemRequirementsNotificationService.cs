/*
 * Shows a system-requirements dialog for an app and reports the resulting severity to the caller.
 * NotifyUnsatisfied reduces the requirement list to one severity and passes it, with the list and
 * the app name, to the view-model factory. It then waits for the dialog, shown centered on screen,
 * and returns that severity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Foundation.UI.Services.SystemInformation
{
    [ManualRegistration]
    public class SystemRequirementsNotificationService : ISystemRequirementsNotificationService
    {
        private readonly IDialogService _dialogService;
        private readonly ISystemRequirementsDialogViewModelFactory _viewModelFactory;

        public SystemRequirementsNotificationService(IDialogService dialogService, ISystemRequirementsDialogViewModelFactory viewModelFactory)
        {
            // Both dependencies are checked here, so a missing one fails at construction rather
            // than on the first notification.
            if (dialogService == null)
            {
                throw new ArgumentNullException("dialogService");
            }

            if (viewModelFactory == null)
            {
                throw new ArgumentNullException("viewModelFactory");
            }

            _dialogService = dialogService;
            _viewModelFactory = viewModelFactory;
        }

        public async Task<SystemRequirementSeverity> NotifyUnsatisfied(
            string appName, IEnumerable<ISystemRequirementDto> requirements, IWindowContextReference windowContext)
        {
            // Only requirements is checked; appName and windowContext are passed through as given.
            if (requirements == null)
            {
                throw new ArgumentNullException("requirements");
            }

            // One blocking requirement makes the whole result Shutdown; otherwise, including an
            // empty list, it is Warn.
            var severity = requirements.Any(r => r.Severity == SystemRequirementSeverity.Shutdown)
                ? SystemRequirementSeverity.Shutdown
                : SystemRequirementSeverity.Warn;

            // For example, requirements with severities Warn and Shutdown give Shutdown, which
            // both the view model and the caller receive.
            await _dialogService.Show(
                _viewModelFactory.Create(requirements, appName, severity),
                windowContext,
                WindowStartupLocation.CenterScreen);
            // Returned after the dialog closes so the caller can decide whether to proceed.
            return severity;
        }
    }
}
