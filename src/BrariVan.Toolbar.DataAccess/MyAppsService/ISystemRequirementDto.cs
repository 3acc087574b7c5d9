/*
 * One system requirement: user-facing hint, message and link, a severity, and the prerequisites it
 * lists.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface ISystemRequirementDto
    {
        string Hint { get; }
        string Message { get; }
        string LearnMoreURL { get; }
        SystemRequirementSeverity Severity { get; }

        IEnumerable<ISystemRequirementPrerequisiteDto> Prerequisites { get; }
    }
}
