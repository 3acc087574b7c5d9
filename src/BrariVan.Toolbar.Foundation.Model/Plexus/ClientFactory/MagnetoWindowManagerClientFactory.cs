/*
 * Builds window-manager clients for the client repository. Each Create call asks the injected
 * delegate for a launch-service implementation and hands it, with the caller's options setup, to a
 * new MagnetoWindowManagerClient. ClientAppId is the key under which the repository records this
 * client kind's app instance id.
 */
using Generated.BrariVan;
using Plexus.Interop;
using System;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientFactory
{
    [ManualRegistration]
    internal sealed class MagnetoWindowManagerClientFactory : IMagnetoWindowManagerClientFactory
    {
        private readonly Func<Generated.BrariVan.MagnetoWindowManagerClient.IMagnetoLaunchServiceImpl> _magnetoLaunchServiceFactory;

        public MagnetoWindowManagerClientFactory(
            Func<Generated.BrariVan.MagnetoWindowManagerClient.IMagnetoLaunchServiceImpl> magnetoLaunchServiceFactory)
        {
            _magnetoLaunchServiceFactory = magnetoLaunchServiceFactory;
        }

        public IMagnetoWindowManagerClient Create(Func<ClientOptionsBuilder, ClientOptionsBuilder> setup)
        {
            return new MagnetoWindowManagerClient(
                _magnetoLaunchServiceFactory(),
                setup);
        }

        public string ClientAppId => "brarivan.MagnetoWindowManager";
    }
}
