/*
 * Builds remote windows asynchronously from services injected once and shared by every window it
 * creates. Each Create call opens a channel operation provider for IRemoteViewsHostService at the
 * address the IPC descriptor gives for the configured host id. It then constructs a
 * RemoteMagnetoWindow on the context's UI task factory, combining those shared services with
 * per-request values: the content container key, region key and correlation id. The caller gets a
 * Task that completes once the window has been constructed on that factory.
 */
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Controls;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.MetadataReaders;

using GarlaTro.Contracts.Logging;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Produces one new window per Create call; the factory itself keeps no per-window state.
    /// </summary>
    internal sealed class RemoteMagnetoWindowFactory : IFactory<ComponentContext, UiKey, Task<IMagnetoWindow>>
    {
        #region Fields

        private readonly IServiceChannelOperationProviderFactory _serviceChannelOperationProviderFactory;
        private readonly IRemoteMagnetoWindowHostFactory _remoteHostFactory;
        private readonly IApplicationProxy _applicationProxy;
        private readonly IVisualUtilities _visualUtilities;
        /// <summary>
        /// Passed to each window as the container itself rather than the string it holds at
        /// creation time.
        /// </summary>
        private readonly Container<string> _appInstanceIdValue;
        private readonly IRemoteViewNotificationService _remoteViewNotificationService;
        private readonly IRemoteWindowLayoutProvider _remoteWindowLayoutProvider;
        /// <summary>
        /// Selects which host's remote-views channel address each new window connects to.
        /// </summary>
        private readonly string _magnetoHostId;
        private readonly IIpcDescriptor _ipcDescriptor;
        private readonly ILogContextProvider _logContextProvider;

        #endregion Fields

        #region Constructors

        public RemoteMagnetoWindowFactory(
            IWindowsApi windowsApi,
            IServiceChannelOperationProviderFactory serviceChannelOperationProviderFactory,
            IRemoteMagnetoWindowHostFactory remoteHostFactory,
            IApplicationProxy applicationProxy,
            IVisualUtilities visualUtilities,
            Container<string> appInstanceIdValue,
            IRemoteViewNotificationService remoteViewNotificationService,
            IRemoteWindowLayoutProvider remoteWindowLayoutProvider,
            ILogContextProvider logContextProvider,
            string magnetoHostId,
            IIpcDescriptor ipcDescriptor)
        {
            Guard.ArgumentIsNotNull(remoteHostFactory, nameof(remoteHostFactory));
            Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
            Guard.ArgumentIsNotNull(serviceChannelOperationProviderFactory, nameof(serviceChannelOperationProviderFactory));
            Guard.ArgumentIsNotNull(applicationProxy, nameof(applicationProxy));
            Guard.ArgumentIsNotNull(visualUtilities, nameof(visualUtilities));
            Guard.ArgumentIsNotNull(appInstanceIdValue, nameof(appInstanceIdValue));
            Guard.ArgumentIsNotNull(ipcDescriptor, nameof(ipcDescriptor));
            Guard.ArgumentIsNotNull(remoteViewNotificationService, nameof(remoteViewNotificationService));
            Guard.ArgumentIsNotNull(remoteWindowLayoutProvider, nameof(remoteWindowLayoutProvider));
            _serviceChannelOperationProviderFactory = serviceChannelOperationProviderFactory;
            _remoteHostFactory = remoteHostFactory;
            _applicationProxy = applicationProxy;
            _visualUtilities = visualUtilities;
            _appInstanceIdValue = appInstanceIdValue;
            _remoteViewNotificationService = remoteViewNotificationService;
            _remoteWindowLayoutProvider = remoteWindowLayoutProvider;
            _magnetoHostId = magnetoHostId;
            _ipcDescriptor = ipcDescriptor;
            _logContextProvider = logContextProvider;
        }

        #endregion Constructors

        #region Public Methods

        public Task<IMagnetoWindow> Create(ComponentContext context, UiKey contentContainerUiKey)
        {
            // A null context throws here, before any task is scheduled.
            Guard.ArgumentIsNotNull(context, nameof(context));
            var processor = new ViewMetadataReader();
            context.Metadata.Accept(processor);
            // The channel provider is created inside the lambda, so a new one is opened per window
            // and on the UI task factory's scheduler rather than on the caller's thread.
            return context.UiTaskFactory.StartNew<IMagnetoWindow>(() => new RemoteMagnetoWindow(
                    _serviceChannelOperationProviderFactory.Create<IRemoteViewsHostService>(
                        _ipcDescriptor.GetRemoteViewsHostChannelAddress(_magnetoHostId),
                        _ipcDescriptor.Binding),
                    _remoteViewNotificationService,
                    _remoteHostFactory,
                    _applicationProxy,
                    _visualUtilities,
                    _remoteWindowLayoutProvider,
                    _logContextProvider,
                    contentContainerUiKey,
                    context.RegionKey,
                    _appInstanceIdValue,
                    context.CorrelationId,
                    _ipcDescriptor,
                    context.UiTaskFactory));
        }

        #endregion Public Methods
    }
}
