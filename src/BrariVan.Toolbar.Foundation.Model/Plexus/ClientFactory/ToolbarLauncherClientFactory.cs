/*
 * Builds toolbar launcher clients. Each Create call takes whatever app-launcher service
 * implementation the injected delegate returns at that moment and passes it, with the caller's
 * options setup, to a new ToolbarLauncherClient.
 */
using Generated.BrariVan;
using Plexus.Interop;
using System;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory
{
    internal class ToolbarLauncherClientFactory : IToolbarLauncherClientFactory
    {
        private readonly Func<Generated.BrariVan.ToolbarLauncherClient.IAppLauncherServiceImpl> _appLauncherServiceFactory;

        public ToolbarLauncherClientFactory(
            Func<Generated.BrariVan.ToolbarLauncherClient.IAppLauncherServiceImpl> appLauncherServiceFactory)
        {
            _appLauncherServiceFactory = appLauncherServiceFactory;
        }

        public IToolbarLauncherClient Create(Func<ClientOptionsBuilder, ClientOptionsBuilder> setup)
        {
            return new ToolbarLauncherClient(
                _appLauncherServiceFactory(),
                setup);
        }

        /// <summary>
        /// The repository stores this client's app instance id under this key.
        /// </summary>
        public string ClientAppId => "brarivan.ToolbarLauncher";
    }
}
