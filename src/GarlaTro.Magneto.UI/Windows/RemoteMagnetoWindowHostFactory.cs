/*
 * Creates the native-handle host through which a remote window's content is exposed. Each call
 * wraps the given contract and owning window in a new NativeHandleContractService, together with
 * the shared layout serializer and background task factory. It then passes that service to the
 * native-handle host factory with the address and optional extension channel id, and returns the
 * resulting descriptor.
 */
using System.AddIn.Contract;
using System.Threading.Tasks;

using BrariVan.Common;

using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
    internal class RemoteMagnetoWindowHostFactory : IRemoteMagnetoWindowHostFactory
    {
        #region Fields

        private readonly ISerializer _componentLayoutSerializer;
        private readonly INativeHandleHostFactory _nativeHandleHostFactory;
        private readonly TaskFactory _backgroundTaskFactory;

        #endregion Fields

        #region Constructors

        public RemoteMagnetoWindowHostFactory(
            INativeHandleHostFactory nativeHandleHostFactory,
            ISerializer componentLayoutSerializer,
            TaskFactory backgroundTaskFactory)
        {
            Guard.ArgumentIsNotNull(nativeHandleHostFactory, nameof(nativeHandleHostFactory));
            Guard.ArgumentIsNotNull(backgroundTaskFactory, nameof(backgroundTaskFactory));
            Guard.ArgumentIsNotNull(componentLayoutSerializer, nameof(componentLayoutSerializer));
            _nativeHandleHostFactory = nativeHandleHostFactory;
            _componentLayoutSerializer = componentLayoutSerializer;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        #endregion Constructors

        #region Interface Implementations

        #region IRemoteMagnetoWindowHostFactory

        /// <summary>
        /// An empty address or a null contract or owner makes a Guard throw before anything is
        /// built; a null extensionChannelId, the default, is passed on unchanged.
        /// </summary>
        public NativeHandleHostDescriptor CreateHost(string address, INativeHandleContract contract, IRemoteMagnetoWindow owner, string extensionChannelId = null)
        {
            Guard.ArgumentIsNotEmpty(address, nameof(address));
            Guard.ArgumentIsNotNull(contract, nameof(contract));
            Guard.ArgumentIsNotNull(owner, nameof(owner));

            // A fresh service per call, so hosts created for different owners share only the
            // serializer and task factory.
            var service = new NativeHandleContractService(contract, owner, _componentLayoutSerializer, _backgroundTaskFactory);
            return _nativeHandleHostFactory.Create(service, address, extensionChannelId);
        }

        #endregion IRemoteMagnetoWindowHostFactory

        #endregion Interface Implementations
    }
}
