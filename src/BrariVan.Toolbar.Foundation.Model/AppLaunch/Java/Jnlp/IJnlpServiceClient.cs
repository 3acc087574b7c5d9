using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
    /// <summary>
    /// Client for downloading java packages
    /// </summary>
    internal interface IJnlpServiceClient
    {
        /// <summary>
        /// Downloads java package from given uri
        /// </summary>
        Task<IJavaPackage> DownloadJavaPackage(
            string launchUri,
            string targetFolder,
            bool isX64,
            IProgress<int> downloadProgress,
            CancellationToken cancellationToken);
    }
}
