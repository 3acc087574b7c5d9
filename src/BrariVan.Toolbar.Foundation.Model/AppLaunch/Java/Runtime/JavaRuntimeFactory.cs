/*
 * Creates JavaRuntime objects for installed runtime packages. The output redirector and visibility
 * detector are shared by every runtime it creates, while the file system comes from a delegate.
 */
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Packages;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime
{
    using System;

    internal class JavaRuntimeFactory : IJavaRuntimeFactory
    {
        private readonly Func<IFileSystem> _fileSystemFactory;
        private readonly IProcessVisibilityDetector _processVisibilityDetector;
        private readonly IStandardOutputRedirector _standardOutputRedirector;

        public JavaRuntimeFactory(Func<IFileSystem> fileSystemFactory, IStandardOutputRedirector standardOutputRedirector, IProcessVisibilityDetector processVisibilityDetector)
        {
            this._fileSystemFactory = fileSystemFactory;
            this._standardOutputRedirector = standardOutputRedirector;
            this._processVisibilityDetector = processVisibilityDetector;
        }

        public IJavaRuntime Create(IPackage runtimePackage)
        {
            // The file system delegate is invoked on every Create, so each runtime receives
            // whatever instance the delegate returns at that moment.
            return new JavaRuntime(this._fileSystemFactory(), this._standardOutputRedirector, this._processVisibilityDetector, runtimePackage);
        }
    }
}
