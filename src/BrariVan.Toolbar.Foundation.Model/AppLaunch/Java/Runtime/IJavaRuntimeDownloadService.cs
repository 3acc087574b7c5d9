using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime
{
    /// <summary>
    /// This interface is responsible for downloading a java runtime artifact
    /// from repository onto local file system
    /// </summary>
    internal interface IJavaRuntimeDownloadService
    {
        /// <summary>
        /// Downloads the runtime artifact from the given uri and returns a local path. Progress is
        /// reported as an integer.
        /// </summary>
        Task<string> Download(Uri uri, IProgress<int> progress, CancellationToken cancellationToken);
    }
}
