/*
 * Starts a browser host executable from the toolbar's local directories and returns the process
 * once it has initialized. Start resolves the executable path through GetHostExePath. If that file
 * is missing, it falls back to the descriptor the factory builds for the same engine type with a
 * null alias. It then gets command-line arguments from the launch-parameters provider and passes
 * path and arguments to the sub-process creator. For Chromium, GetNotDefaultAlias first replaces a
 * default alias with another alias of the same package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.WebApps
{
    internal sealed class WebBrowserHostLocalLaunchStrategy : IWebBrowserHostLocalLaunchStrategy
    {
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly ISubProcessCreator _subProcessCreator;
        private readonly IFileSystem _fileSystem;
        private readonly IWebBrowserHostLaunchParametersProvider _webBrowserHostLaunchParametersProvider;
        private readonly IGetWebBrowserHostAppService _getWebBrowserHostAppService;
        private readonly IBrowserEngineDescriptorsFactory _browserEngineDescriptorsFactory;
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostLocalLaunchStrategy>();


        public WebBrowserHostLocalLaunchStrategy(IToolbarDirectoriesProvider toolbarDirectoriesProvider,
                                                 ISubProcessCreator subProcessCreator,
                                                 IFileSystem fileSystem,
                                                 IWebBrowserHostLaunchParametersProvider webBrowserHostLaunchParametersProvider,
                                                 IGetWebBrowserHostAppService getWebBrowserHostAppService,
                                                 IBrowserEngineDescriptorsFactory browserEngineDescriptorsFactory)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _subProcessCreator = subProcessCreator;
            _fileSystem = fileSystem;
            _webBrowserHostLaunchParametersProvider = webBrowserHostLaunchParametersProvider;
            _getWebBrowserHostAppService = getWebBrowserHostAppService;
            _browserEngineDescriptorsFactory = browserEngineDescriptorsFactory;
        }

        public async Task<IProcess> Start(BrowserEngineDescriptor engineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            var filePath = GetHostExePath(engineDescriptor);
            // A missing executable is only logged: the path is recomputed with a null alias, and
            // that second path is used without another existence check.
            if (!_fileSystem.FileExists(filePath))
            {
                Log.WarnFormat("Cannot find local browser exe by alias '{0}'. Using default alias.", engineDescriptor.VersionAlias);
                filePath = GetHostExePath(_browserEngineDescriptorsFactory.GetEngineDescriptor(engineDescriptor.Type, null));
            }
            // Arguments come from the original descriptor even when the fallback path was chosen.
            var args = await _webBrowserHostLaunchParametersProvider.CreateCommandLineArguments(engineDescriptor, null);

            Log.InfoFormat("Starting browser host process: {0} {1}", filePath, args);

            // Cancellation is checked once, after path and argument resolution; the
            // create-and-wait call itself is not given the token.
            cancellationToken.ThrowIfCancellationRequested();
            var environmentVariables = new Dictionary<string, string>();
            return await _subProcessCreator.CreateAndWaitForInitialize(filePath, args, environmentVariables).ConfigureAwait(false);
        }

        /// <summary>
        /// Only Chromium depends on the alias; the other three listed types map to fixed paths, and
        /// any other type throws NotSupportedException.
        /// </summary>
        private string GetHostExePath(BrowserEngineDescriptor browserEngineDescriptor)
        {
            switch (browserEngineDescriptor.Type)
            {
                case BrowserEngineType.Chromium:
                    var alias = GetNotDefaultAlias(browserEngineDescriptor);
                    return _toolbarDirectoriesProvider.GetLocalChromiumHostExePath(alias);
                case BrowserEngineType.InternetExplorer:
                    return _toolbarDirectoriesProvider.IEHostFilePath;
                case BrowserEngineType.InternetExplorerCompatible:
                    return _toolbarDirectoriesProvider.IECompatibleHostFilePath;
                case BrowserEngineType.WebView2:
                    return _toolbarDirectoriesProvider.WebView2HostFilePath;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the alias unchanged unless it equals one of the factory's two default aliases.
        /// In that case it finds the entry listing that alias among the default package location
        /// and its versions, and returns that entry's first other alias. Example: an entry with
        /// aliases {default, "1.2"} yields "1.2". First throws if no entry lists the alias, and
        /// null is returned if the entry has no other alias.
        /// </summary>
        private string GetNotDefaultAlias(BrowserEngineDescriptor browserEngineDescriptor)
        {
            var alias = browserEngineDescriptor.VersionAlias;
            if (alias == _browserEngineDescriptorsFactory.DefaultVersionAlias ||
                alias == _browserEngineDescriptorsFactory.DefaultX64BitVersionAlias)
            {
                var engine = (PackageLocation)_getWebBrowserHostAppService.GetEngineHostApp(browserEngineDescriptor.Type).DefaultLocation;
                // The location itself is appended after its versions, so a matching version entry
                // is found before the location.
                var aliasPackage = engine.Versions.Concat(new[] { engine }).First(x => x.Aliases.Contains(alias));

                alias = aliasPackage.Aliases.FirstOrDefault(x => x != alias);
            }

            return alias;
        }
    }
}
