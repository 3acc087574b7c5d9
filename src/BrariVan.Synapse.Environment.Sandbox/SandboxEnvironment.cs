/*
 * Assembles a local environment from two metadata files and optional collaborators, putting a
 * default in place of any null one, and exposes each as a property. Subscribers to environment
 * events attach to an internal subject, which Dispose tears down along with the application
 * control and the metadata provider.
 */
using System;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace BrariVan.Synapse.Environment.Sandbox
{
    public sealed class SandboxEnvironment : IEnvironment
    {
        private readonly Subject<IEnvironmentEvent> _eventSubject;
        private bool _disposed;

        /// <summary>
        /// The constructor is internal, so instances come from the factory. Both files are read
        /// during construction, so errors in them surface here.
        /// </summary>
        internal SandboxEnvironment(string serviceMapFile, string metadataRepositoryFile, IApplicationControl applicationControl, IIdentityProvider identityProvider, IMultiMachineTransport multiMachineTransport)
        {
            // The repository file goes first here, matching the provider's parameter order, which
            // is the reverse of this constructor's order.
            MetadataSetProvider = new MetadataSetProvider(metadataRepositoryFile, serviceMapFile);
            EventListener = new NopEventListener();
            MultiMachineTransport = multiMachineTransport ?? new SilentMultiMachineTransport();
            IdentityProvider = identityProvider ?? new DefaultIdentityProvider();
            ApplicationControl = applicationControl ?? new ApplicationControl();     
            _eventSubject = new Subject<IEnvironmentEvent>();          
        }

        public IApplicationControl ApplicationControl { get; private set; }

        public Metadata.IMetadataSetProvider MetadataSetProvider { get; private set; }

        public IEventListener EventListener { get; private set; }

        public IMultiMachineTransport MultiMachineTransport { get; private set; }

        public IIdentityProvider IdentityProvider { get; private set; }

        public void Dispose()
        {
            // Guards against a second call disposing the collaborators twice. The listener,
            // transport and identity provider are not disposed.
            if(!_disposed)
            {
                _disposed = true;
                _eventSubject.Dispose();
                ApplicationControl.Dispose();
                MetadataSetProvider.Dispose();
            }
        }

        #region Implementation of IObservable<IEnvironmentEvent>

        public IDisposable Subscribe(IObserver<IEnvironmentEvent> observer)
        {
            // After Dispose the subject is disposed, so subscribing throws
            // ObjectDisposedException.
            return _eventSubject.Subscribe(observer);
        }

        #endregion
    }
}
