/*
 * Backs a dialog that lists system requirements for a named application. Its title depends on
 * severity, and it uses the Light theme. It offers a close command that closes with true, and a
 * command that opens a requirement's learn-more URL through Process.Start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SystemRequirementsDialog;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SystemRequirementsDialog
{
    [ManualRegistration]
    internal class SystemRequirementsDialogViewModel : DialogViewModelBase, ISystemRequirementsDialogViewModel
    {
        private readonly string _appName;
        private readonly SystemRequirementSeverity _severity;

        public SystemRequirementsDialogViewModel(IEnumerable<ISystemRequirementDto> requirements, string appName, SystemRequirementSeverity severity)
        {
            // The name is checked first, so when both arguments are invalid an ArgumentException
            // is thrown rather than an ArgumentNullException.
            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(appName));
            }

            if (requirements == null)
            {
                throw new ArgumentNullException(nameof(requirements));
            }

            _appName = appName;
            _severity = severity;
            Requirements = requirements;
            CloseCommand = new ActionCommand(() => Close(true));
            // The parameter must be a non-null requirement, because its LearnMoreURL is read
            // directly.
            OpenLearnMoreCommand = new ActionCommand<ISystemRequirementDto>(r => Process.Start(new ProcessStartInfo(r.LearnMoreURL)));
        }

        public override string Title
        {
            get
            {
                // Any severity other than the enum's default value uses the warning template, and
                // the default value uses the unavailable template. Both templates receive the
                // application name as argument zero.
                if (_severity != default(SystemRequirementSeverity))
                {
                    return string.Format(Foundation.UI.Properties.Resources.SystemRequirements_DialogTitle_Warning_Template, _appName);
                }

                return string.Format(Foundation.UI.Properties.Resources.SystemRequirements_DialogTitle_Unavailable_Template, _appName);
            }
        }
        public override Theme Theme => Theme.Light;
        public IEnumerable<ISystemRequirementDto> Requirements { get; }
        public ICommand CloseCommand { get; }

        public ICommand OpenLearnMoreCommand { get; }
    }
}
