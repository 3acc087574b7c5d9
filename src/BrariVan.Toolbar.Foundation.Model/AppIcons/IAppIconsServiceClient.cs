using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppIcons
{
    /// <summary>
    /// Client for the service that serves app icons.
    /// </summary>
    public interface IAppIconsServiceClient
    {
        /// <summary>
        /// Gets a collection of optional icons and time when the icon was changed
        /// </summary>
        Task<IList<IAppIconsInfo>> RequestIconsForAllApplications();
    }
}
