/*
 * Asynchronously starts the host process for a browser engine, taking a progress reporter and a
 * cancellation token, and returns the process.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.WebApps
{
    internal interface IWebBrowserHostProcessFactory
    {
        Task<IProcess> Start(BrowserEngineDescriptor engineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken);
    }
}
