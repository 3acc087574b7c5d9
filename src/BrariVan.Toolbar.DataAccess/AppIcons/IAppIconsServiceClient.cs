/*
 * Fetches icon data for every application in one asynchronous call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.AppIcons
{
    public interface IAppIconsServiceClient
    {
        Task<IList<IAppIconsInfo>> RequestIconsForAllApplications();
    }
}
