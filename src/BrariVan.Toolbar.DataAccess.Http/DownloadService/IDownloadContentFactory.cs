/*
 * Wraps a GET response as an IDownloadResponse, plus an action tied to its disposal.
 */
using System;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal interface IDownloadContentFactory
    {
        IDownloadResponse Create(IGetResponse source, Action onDisposedAction);
    }
}
