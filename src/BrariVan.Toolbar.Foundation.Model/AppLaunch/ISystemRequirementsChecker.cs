/*
 * Given a sequence of system requirement DTOs, returns the requirements that are unsatisfied as
 * another sequence.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface ISystemRequirementsChecker
    {
        IEnumerable<ISystemRequirementDto> GetUnsatisfiedRequirements(IEnumerable<ISystemRequirementDto> requirements);
    }
}
