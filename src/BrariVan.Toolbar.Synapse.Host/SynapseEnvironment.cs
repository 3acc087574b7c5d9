/*
 * Assembles the IEnvironment from injected parts, creating the application control once in the
 * constructor and picking the multi-machine transport from the command-line flag. Other members
 * expose the injected services directly, or read the metadata source on each access. Dispose tears
 * down the application control first and then the configuration provider. Environment event
 * subscription is not supported and throws.
 */
using System;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Synapse.Environment.Sandbox;
using BrariVan.Toolbar.Synapse.Host.Configuration;

namespace BrariVan.Toolbar.Synapse.Host
{
    internal sealed class SynapseEnvironment : IEnvironment
    {
        private readonly IInteropConfigurationProvider _interopConfigurationProvider;

        public SynapseEnvironment(
            IInteropConfigurationProvider interopConfigurationProvider,
            Func<IApplicationControl> applicationControlFactory,
            Func<IMultiMachineTransport> multiMachineHandlerFactory,
            IIdentityProvider identityProvider,
            IEventListener eventListener,
            ISynapseCommandLineArgumentProvider commandLineArgumentProvider)
        {
            _interopConfigurationProvider = interopConfigurationProvider;
            IdentityProvider = identityProvider;
            EventListener = eventListener;
            // When the flag is false, the transport factory is never invoked and a
            // SilentMultiMachineTransport is used instead.
            MultiMachineTransport = commandLineArgumentProvider.EnableMultiMachineInterop
                ? multiMachineHandlerFactory.Invoke()
                : new SilentMultiMachineTransport();

            // ApplicationControl's constructor blocks until the first application map arrives, so
            // this constructor waits as well.
            ApplicationControl = applicationControlFactory.Invoke();
        }

        public IApplicationControl ApplicationControl { get; }

        /// <summary>
        /// Read from the provider on every access rather than cached, so it follows whatever the
        /// provider currently exposes.
        /// </summary>
        public IMetadataSetProvider MetadataSetProvider => _interopConfigurationProvider.MetadataSetSource;

        public IEventListener EventListener { get; }

        public IMultiMachineTransport MultiMachineTransport { get; }

        public IIdentityProvider IdentityProvider { get; }

        public IDisposable Subscribe(IObserver<IEnvironmentEvent> observer)
        {
            throw new NotSupportedException("Environment events are not supported yet.");
        }

        public void Dispose()
        {
            ApplicationControl.Dispose();
            // The environment disposes the configuration provider it was given, after disposing
            // the application control.
            _interopConfigurationProvider.Dispose();
        }
    }
}
