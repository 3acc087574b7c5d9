namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// One prerequisite of a system requirement; its kind is told by the interface that extends it.
    /// </summary>
    public interface ISystemRequirementPrerequisiteDto
    {
    }
}
