/*
 * A prerequisite carried only as a raw content string.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IUnknownPrerequisiteDto : ISystemRequirementPrerequisiteDto
    {
        string Content { get; }
    }
}
