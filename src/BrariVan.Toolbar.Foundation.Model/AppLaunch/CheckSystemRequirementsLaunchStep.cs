/*
 * Launch step that checks the launchable's system requirements against every registered checker.
 * When any requirements are unmet, it asks the notification service whether to stop or continue.
 * The severity the service returns decides the step result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public class CheckSystemRequirementsLaunchStep : ICheckSystemRequirementsLaunchStep
    {
        private readonly IEnumerable<ISystemRequirementsChecker> _requirementCheckers;
        private readonly ISystemRequirementsNotificationService _notificationService;

        public CheckSystemRequirementsLaunchStep(
            IEnumerable<ISystemRequirementsChecker> requirementCheckers,
            ISystemRequirementsNotificationService notificationService)
        {
            if (requirementCheckers == null) throw new ArgumentNullException(nameof(requirementCheckers));
            if (notificationService == null) throw new ArgumentNullException(nameof(notificationService));
            _requirementCheckers = requirementCheckers;
            _notificationService = notificationService;
        }

        public async Task<StepResult> Perform(
            BrariVan.Toolbar.Applications.Contracts.ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState,
            ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
        {
            // Launchables that list no requirements skip both the checkers and the notification.
            if (launchMessage.Launchable.SystemRequirements.Any())
            {
                // Each checker gets the full requirement list and returns the ones it finds unmet.
                // Aggregate chains these results into one sequence, starting from empty. Distinct
                // then drops requirements reported by more than one checker, using the DTO's
                // equality; for example, two checkers reporting the same DTO instance leave a
                // single entry. ToArray evaluates the chain once.
                var unsatisfiedRequirements = _requirementCheckers
                    .Aggregate(Enumerable.Empty<ISystemRequirementDto>(),
                        (current, checker) => current.Concat(checker.GetUnsatisfiedRequirements(launchMessage.Launchable.SystemRequirements)))
                    .Distinct()
                    .ToArray();
                if (unsatisfiedRequirements.Length > 0)
                {
                    // The service gets the launch name, the unmet list and the splash screen's
                    // window context, and returns a severity.
                    var decision = await _notificationService.NotifyUnsatisfied(launchMessage.Name,
                        unsatisfiedRequirements, progressTracker.WindowContext);
                    switch (decision)
                    {
                        // Shutdown cancels the launch and Warn lets it continue. Any new
                        // severity value must be added here, or it throws.
                        case SystemRequirementSeverity.Shutdown:
                            return StepResult.Cancelled("System requirements unsatisfied");
                        case SystemRequirementSeverity.Warn:
                            return StepResult.Successful();
                        default:
                            throw new ArgumentOutOfRangeException($"Unknown severity {decision}");
                    }
                }
            }

            // Also reached when requirements exist but every checker found them satisfied.
            return StepResult.Successful();
        }
    }
}
