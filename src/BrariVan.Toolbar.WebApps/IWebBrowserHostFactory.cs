/*
 * Asynchronously creates a browser host for an engine descriptor, taking a progress reporter and a
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    internal interface IWebBrowserHostFactory
    {
        Task<IWebBrowserHost> Create(
            BrowserEngineDescriptor browserEngineDescriptor,
            IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken);
    }
}
