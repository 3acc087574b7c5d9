/*
 * A system-requirement prerequisite that carries the operating-system versions it lists as
 * blacklisted.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IBlacklistedOSVersionsPrerequisiteDto : ISystemRequirementPrerequisiteDto
    {
        IEnumerable<OSVersion> Versions { get; }
    }
}
