using System;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// Display data for an application in the catalogue.
    /// </summary>
    public interface IAppAppearanceDto
    {
        string Description { get; }

        string Version { get; }

        string Name { get; }

        string LongName { get; }

        /// <summary>
        /// Keywords separated by ;
        /// </summary>
        string Keywords { get; }

        /// <summary>
        /// Ids of attributes assigned to the application.
        /// </summary>
        int[] AppAttributeIds { get; }

        /// <summary>
        /// For assigned applications, order in which the user has seen them last time.
        /// 0 for all other applications
        /// </summary>
        int Rank { get; }
    }
}
