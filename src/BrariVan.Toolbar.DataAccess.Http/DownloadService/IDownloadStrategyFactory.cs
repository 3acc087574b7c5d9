/*
 * Produces the sequence of IDownloadStrategy objects that applies to one DownloadContext.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.DataAccess.DownloadService;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal interface IDownloadStrategyFactory
    {
        IEnumerable<IDownloadStrategy> GetStrategies(DownloadContext downloadContext);
    }
}
