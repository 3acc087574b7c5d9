using System;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// An attribute assigned to an application. Lower Order values rank first.
    /// </summary>
    public partial interface IApplicationAttributeDto
    {
        /// <summary>
        /// Unique identifier for an application attribute that is assigned to an application.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Attribute type of the application attribute that is assigned to an application.
        /// </summary>
        IApplicationAttributeTypeDto Type { get; }

        /// <summary>
        /// Attribute value of the application attribute that is assigned to the application
        /// </summary>
        string Value { get; }

        /// <summary>
        /// The order of each application attribute. The lower the number, the higher-priority the attribute is.
        /// </summary>
        int Order { get; }
    }
}
