namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// The type or group an attribute belongs to.
    /// </summary>
    public interface IApplicationAttributeTypeDto
    {
        /// <summary>
        /// ID of one of the types of categories or groups (application attribute types)
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Application attribute type name.
        /// </summary>
        string Name { get; set; }
    }
}
